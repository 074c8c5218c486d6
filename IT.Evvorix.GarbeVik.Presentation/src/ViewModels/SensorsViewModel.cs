/*
 * Shows live readings from the fluid service: a fixed list of four value items and four on/off
 * flags. The constructor subscribes weakly to realtime measure snapshots, and Start asks the
 * service to begin sending them while a loading indicator is shown. Each snapshot updates matching
 * items in place and divides three of them by ten. It sets the flags by measure id and applies a
 * reported unit code to every non-voltage item. Dispose releases the subscription.
 */
using Acr.UserDialogs;
using PellaVia.Portable.Support.Events;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.Extensions;
using IT.Evvorix.GarbeVik.Presentation.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using IT.Evvorix.GarbeVik.Business.Constants;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class SensorsViewModel : BaseViewModel, IDisposable
    {
        IFluidService _fluidService;
        IDisposable _realtimeDataReceived;

        #region React Activity Object
        bool compressorChecked;
        public bool CompressorChecked
        {
            get { return compressorChecked; }
            private set
            {
                if (object.Equals(compressorChecked, value))
                    return;

                compressorChecked = value;
                RaisePropertyChanged(() => CompressorChecked);
            }
        }

        bool defrostChecked;
        public bool DefrostChecked
        {
            get { return defrostChecked; }
            private set
            {
                if (object.Equals(defrostChecked, value))
                    return;

                defrostChecked = value;
                RaisePropertyChanged(() => DefrostChecked);
            }
        }

        bool evaporatorChecked;
        public bool EvaporatorChecked
        {
            get { return evaporatorChecked; }
            private set
            {
                if (object.Equals(evaporatorChecked, value))
                    return;

                evaporatorChecked = value;
                RaisePropertyChanged(() => EvaporatorChecked);
            }
        }

        bool lightChecked;
        public bool LightChecked
        {
            get { return lightChecked; }
            private set
            {
                if (object.Equals(lightChecked, value))
                    return;

                lightChecked = value;
                RaisePropertyChanged(() => LightChecked);
            }
        }

        #endregion

        #region Measure Object

        /// <summary>
        /// OnMeasureReceived matches these items by Id and changes them in place, so the list
        /// instance stays the same; the three items created with Unknown units keep that unit until
        /// a UnitaMisura measure arrives.
        /// </summary>
        List<ValueItem> _sensorValues = new List<ValueItem>() {
            new ValueItem(SensorsId.MisuraIngressoPr1,true, UnitTypeEnum.Unknown),
            new ValueItem(SensorsId.ValoreSetPoint,true, UnitTypeEnum.Unknown),
            new ValueItem(SensorsId.MisuraIngressoPr2,true, UnitTypeEnum.Unknown),
            new ValueItem(SensorsId.MisuraTensione,false, UnitTypeEnum.Voltage)
        };
        public List<ValueItem> SensorValues
        {
            get { return _sensorValues; }
            private set
            {
                // Reference comparison: a different list with equal contents still raises the
                // notification.
                if(_sensorValues == value)
                    return;

                _sensorValues = value;
                RaisePropertyChanged(() => SensorValues);
            }
        }

        #endregion

        #region constructor and initialization
        public SensorsViewModel(IUserDialogs dialogs, IFluidService fluid): base(dialogs)
        {
            _fluidService = fluid;
            // Subscribed in the constructor, before Start requests updates, so the handler is
            // attached before the first snapshot can be sent.
            _realtimeDataReceived = new WeakEventSubscription<IFluidService, MeasuresRealtimeArgs>(
                _fluidService,
                nameof(_fluidService.RealtimeReceived),
                OnMeasureReceived);
        }

        /// <summary>
        /// No caller can observe an exception from this async void override, so failures while
        /// starting updates are caught here and passed to HandleException.
        /// </summary>
        public override async void Start()
        {
            base.Start();
            try
            {
                await this.ShowLoadingForLongOperationAsync(async () =>
                {
                    await _fluidService.StartRealtimeUpdatesAsync().ConfigureAwait(false);
                    return true;
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        void OnMeasureReceived(object sender, MeasuresRealtimeArgs e)
        {
            // A snapshot may hold measures of any id; a measure with no matching item and no case
            // in the switch below is ignored.
            foreach (var measure in e.Snapshot)
            {
                var value = measure.AsFloat();
                // Linear search over the four items, repeated for each measure in the snapshot.
                var item = SensorValues.FirstOrDefault((t) => t.Id == measure.Id);
                if (item != null)
                {
                    // These three ids are divided by ten, so a raw 235 is stored as 23.5.
                    if (item.Id == SensorsId.MisuraIngressoPr1 || item.Id == SensorsId.MisuraIngressoPr2 || item.Id == SensorsId.ValoreSetPoint)
                        value = value / 10;
                    item.FloatValue = value;
                }
                // Runs for every measure, including ones already stored in an item; the flag and
                // unit cases use the unscaled value, since none of their ids is divided.
                switch (measure.Id)
                {
                    case SensorsId.StatoLuce:
                        // Any nonzero value, such as 1 or 0.5, counts as on.
                        LightChecked = (value != 0);
                        break;
                    case SensorsId.StatoSbrinamento:
                        DefrostChecked = (value != 0);
                        break;
                    case SensorsId.StatoCompressore:
                        CompressorChecked = (value != 0);
                        break;
                    case SensorsId.StatoEvaporatore:
                        EvaporatorChecked = (value != 0);
                        break;
                    case SensorsId.UnitaMisura: //Unit of measure
                        UnitTypeEnum unit = UnitTypeEnum.Unknown;
                        // The cast truncates toward zero, so 1.9 becomes code 1, which selects
                        // Celsius.
                        int unitCode = (int)value;
                        // Unit code 0 is Fahrenheit and 1 Celsius; any other code falls back to
                        // Unknown, the unit of a temperature not reported yet.
                        switch (unitCode)
                        {
                            case 0:
                                unit = UnitTypeEnum.Fahrenheit;
                                break;
                            case 1:
                                unit = UnitTypeEnum.Celsius;
                                break;
                        }
                        foreach (var tmp in SensorValues)
                        {
                            // Only temperature items are switched, so the Voltage item keeps its
                            // unit whatever the device reports.
                            if(tmp.UnitType != UnitTypeEnum.Voltage)
                                tmp.UnitType = unit;
                        }
                        break; 
                }
            }
        }
        #endregion

        #region IDisposable
        // Use C# destructor syntax for finalization code.
        ~SensorsViewModel()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal for readability and maintainability.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handle is set to null, so repeated calls do nothing, and with disposing false
        /// nothing is touched at all.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _realtimeDataReceived?.Dispose();
                _realtimeDataReceived = null;
            }
        }
        #endregion
    }
}
