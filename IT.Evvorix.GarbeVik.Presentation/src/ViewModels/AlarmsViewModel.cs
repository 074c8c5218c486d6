/*
 * Shows the active alarms and lets the user acknowledge one. AlarmItem is a bindable entry pairing
 * an alarm type with a date. The view model listens to the fluid service's realtime measurements.
 * When the alarm notification sensor reports, it rebuilds the list from that value with
 * AlarmItemFactory. Selecting an item writes its alarm id to the RegistersId.TacitazioneAllarmi
 * register while the shared loading dialog is shown. Dispose ends the measurement subscription.
 */
using Acr.UserDialogs;
using PellaVia.Portable.Extensions;
using PellaVia.Portable.Support.Events;
using IT.Evvorix.GarbeVik.Business.Helpers;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Presentation.Enums;
using IT.Evvorix.GarbeVik.Presentation.Extensions;
using IT.Evvorix.GarbeVik.Presentation.Helpers;
using MvvmCross.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using IT.Evvorix.GarbeVik.Business.Constants;


namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class AlarmItem : INotifyPropertyChanged
    {
        private AlarmsTypeEnum _id;
        public AlarmsTypeEnum Id
        {
          get { return _id; }
          set
          {
              // An unchanged value returns early, so bindings are notified only on a real change.
              if (Equals(_id, value)) return;
              _id = value;
              OnPropertyChanged(nameof(Id));
          }
        }

        private DateTime _date;

        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (Equals(_date, value)) return;
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        [field: NonSerializedAttribute]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the handler into a local first means a handler removed on another thread
            // between the check and the call cannot cause a null reference.
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



    }
    public class AlarmsViewModel : BaseViewModel
    {
        private IFluidService _fluidService;
        private IDisposable _realtimeDataReceived;

        private ObservableCollection<AlarmItem> _alarmsList = new ObservableCollection<AlarmItem>();

        public ObservableCollection<AlarmItem> AlarmsList { 
            get { return _alarmsList; }
            private set
            {
                if (_alarmsList == value) return;
                
                _alarmsList = value;
                RaisePropertyChanged();
                
            }
        }
        /// <summary>
        /// Each read of this property builds a new command instance around OnSelectItemCommand.
        /// </summary>
        public ICommand SelectItemCommand
        {
            get
            {
                return new MvxAsyncCommand<AlarmItem>(OnSelectItemCommand);
            }
        }
        /// <summary>
        /// The write goes through ShowLoadingForLongOperationAsync, so it waits for any other long
        /// operation in the app. The alarm enum is sent as its int value and no reply is awaited.
        /// Any failure, including one from the service, ends up in HandleException as an alert.
        /// </summary>
        private async Task OnSelectItemCommand(AlarmItem item)
        {
            try
            {
                await ShowLoadingForLongOperationAsync<bool>(async () =>
                {
                    var setRegMessage = FluidCommandFactory.CreateSetRegistryCommand(RegistersId.TacitazioneAllarmi, (int)item.Id);
                    await _fluidService.GenericCommandWithoutResponseAsync(setRegMessage);
                    return true;
                });

            }
            catch(Exception ex)
            {
                HandleException(ex);
            }
        }
        public AlarmsViewModel(IUserDialogs dialogs, IFluidService fluid) : base(dialogs)
        {
            _fluidService = fluid;
            // The subscription object is kept so Dispose can end it. It targets the service event
            // named RealtimeReceived.
            _realtimeDataReceived = new WeakEventSubscription<IFluidService, MeasuresRealtimeArgs>(_fluidService, nameof(_fluidService.RealtimeReceived), OnMeasureReceived);
        }

        /// <summary>
        /// Each snapshot entry with the alarm notification id replaces the whole list. The float is
        /// truncated to int, so 5.0 becomes 5, and the factory turns that number into alarm items.
        /// If one snapshot holds several such entries, the last one decides the list.
        /// </summary>
        private void OnMeasureReceived(object sender, MeasuresRealtimeArgs e)
        {
            foreach (var measure in e.Snapshot)
            {
                if (measure.Id == SensorsId.AlarmNotification)
                {
                    var value = (int)measure.AsFloat();
                    AlarmsList.Clear();
                    AlarmsList.AddRange(AlarmItemFactory.CreateAlarms(value));
                }
            }

        }

        /// <summary>
        /// The finalizer path passes false, so it releases nothing. The subscription is only ended
        /// by an explicit Dispose call.
        /// </summary>
        ~AlarmsViewModel()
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
