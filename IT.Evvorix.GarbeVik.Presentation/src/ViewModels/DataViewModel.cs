/*
 * Shows usage counters for the appliance as a fixed list of ValueItem entries, updated from the
 * fluid service's realtime measurement snapshots. Most counters copy their float value straight
 * into the matching item. The door count arrives as two 16-bit halves, PorteLow and PorteHi. It is
 * put back together in _totDoor and written to the PorteLow item. Dispose ends the measurement
 * subscription.
 */
using Acr.UserDialogs;
using PellaVia.Portable.Support.Events;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.Extensions;
using IT.Evvorix.GarbeVik.Presentation.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using IT.Evvorix.GarbeVik.Business.Constants;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class DataViewModel : BaseViewModel, IDisposable
    {
        private IFluidService _fluidService;
        private IDisposable _realtimeDataReceived;

        /// <summary>
        /// Fixed set of counters; measurements whose id has no entry here are ignored. PorteHi has
        /// no entry, because it only feeds the combined door count.
        /// </summary>
        private List<ValueItem> _sensorValues = new List<ValueItem>
        {
            new ValueItem(SensorsId.PorteLow, false),
            new ValueItem(SensorsId.NumAutoDefrost, false),
            new ValueItem(SensorsId.NumManualDefrost, false),
            new ValueItem(SensorsId.TotalOnHours, false),
            new ValueItem(SensorsId.CompressorHours, false),
            new ValueItem(SensorsId.DefrostHours, false),
            new ValueItem(SensorsId.FanHours, false),
            new ValueItem(SensorsId.LightHours, false),
        };
        public List<ValueItem> SensorValues
        {
            get { return _sensorValues; }
            private set
            {
                if (_sensorValues == value) return;
                
               _sensorValues = value;
                    RaisePropertyChanged();

            }
        }
        /// <summary>
        /// Holds the first door half received, and is null when no half is waiting.
        /// </summary>
        private uint? _totDoor;

        public DataViewModel(IUserDialogs dialogs, IFluidService fluid) : base(dialogs)
        {
            _fluidService = fluid;
            _realtimeDataReceived = new WeakEventSubscription<IFluidService, MeasuresRealtimeArgs>(_fluidService, nameof(_fluidService.RealtimeReceived), OnMeasureReceived);
        }

        private void OnMeasureReceived(object sender, MeasuresRealtimeArgs e)
        {
            foreach (var measure in e.Snapshot)
            {
                if (measure.Id == SensorsId.PorteLow || measure.Id == SensorsId.PorteHi)
                {
                    uint value = 0;
                    switch (measure.Id)
                    {
                        case SensorsId.PorteLow:
                            value = (uint)measure.AsFloat();
                            break;
                        case SensorsId.PorteHi:
                            value = (uint)measure.AsFloat();
                            // The high half is moved to bits 16 to 31. For example, PorteHi 2
                            // gives 131072, and ORed with PorteLow 5 it gives 131077.
                            value <<= 16;
                            break;
                    }
                    // The second half received, in either order, completes the pair. The combined
                    // value goes to the PorteLow item and the pending state is cleared.
                    if (_totDoor.HasValue)
                    {
                        _totDoor = _totDoor | value;
                        // The initial list contains a PorteLow entry, so the lookup finds it as
                        // long as the list has not been replaced.
                        SensorValues.FirstOrDefault(t => t.Id == SensorsId.PorteLow).FloatValue = _totDoor.Value;
                        _totDoor = null;
                    }
                    else
                    {
                        _totDoor = value;
                    }
                    // Skipping the generic lookup keeps a raw PorteLow half from overwriting the
                    // combined door count.
                    continue;
                }
                
                var item = SensorValues.FirstOrDefault(t => t.Id == measure.Id);
                if (item != null) item.FloatValue = measure.AsFloat();


            }
        }


        /// <summary>
        /// The finalizer passes false, which releases nothing. Only an explicit Dispose ends the
        /// subscription.
        /// </summary>
        ~DataViewModel()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _realtimeDataReceived?.Dispose();
                _realtimeDataReceived = null;
            }
        }
    }
}
