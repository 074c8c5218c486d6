/*
 * Drives the main screen for one Bluetooth LE device, whose id comes from the fluid service at
 * construction. The constructor subscribes weakly to the known-devices service, the fluid service,
 * the BLE state and the adapter's connect, disconnect and connection-lost events, and loads the
 * stored serial and fridge type. Start reads the current Bluetooth and connection state, and the
 * handlers keep DeviceStatus, BluetoothStatus, Serial and FridgeType current after that. A
 * protocol error, a lost connection and the disconnect command all end in DoDisconnect, which
 * de-initialises the fluid service, releases every subscription and navigates away.
 */
using System;
using System.Threading.Tasks;
using PellaVia.Portable.Support.Events;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Core.ViewModels;
using Portable.Text;
using Nito.AsyncEx;
using System.Windows.Input;
using IT.Evvorix.GarbeVik.Business.Extensions;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Extensions;
using Acr.UserDialogs;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using IT.Evvorix.GarbeVik.PlatOne.Entities;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        IHistoryStorageService _historyService;
        IKnownDevicesService _knownService;
        IFluidService _fluidService;

		// Events by weak subscription
        IDisposable _eventBluetoothState;
        IDisposable _eventDeviceConnectionLost;
        IDisposable _eventDeviceConnected;
        IDisposable _eventDeviceDisconnected;
        IDisposable _eventProtocolError;
        IDisposable _eventUnknownDataReceived;
        IDisposable _eventDeviceInfoUpdated;

		/// <summary>
		/// Id of the device this screen shows, copied once from the fluid service; every lookup
		/// uses it, and the adapter handlers drop events whose device has any other id.
		/// </summary>
		Guid _deviceId;

        #region Properties
        /// <summary>
        /// Resolved again on each read rather than cached, so it reflects the adapter's connected
        /// devices at that moment; Start treats a null result as disconnected.
        /// </summary>
        public IDevice CurrentDevice
        {
            get
            {
                return CrossBluetoothLE.Current.GetConnectedDevice(_deviceId);
            }
        }

        string serial;
        public string Serial
        {
            get { return serial; }
            private set
            {
                // Ordinal comparison means only an exact character match skips the notification;
                // "ab" replaced by "AB" still raises PropertyChanged.
                if(string.Equals(serial,value,StringComparison.Ordinal))
                    return;

                serial = value;
                RaisePropertyChanged(() => Serial);
            }
        }

        DeviceState deviceStatus;
        /// <summary>
        /// Written by the command methods and by the adapter event handlers; the equality check
        /// stops a repeated identical state from raising PropertyChanged again.
        /// </summary>
        public DeviceState DeviceStatus
        {
            get { return deviceStatus; }
            private set
            {
                if (object.Equals(deviceStatus, value))
                    return;

                deviceStatus = value;
                RaisePropertyChanged(() => DeviceStatus);
            }
        }

        BluetoothState bluetoothStatus;
        public BluetoothState BluetoothStatus
        {
            get { return bluetoothStatus; }
            private set
            {
                if (object.Equals(bluetoothStatus, value))
                    return;

                bluetoothStatus = value;
                RaisePropertyChanged(() => BluetoothStatus);
            }
        }

        FridgeTypeEnum fridgeType;
        public FridgeTypeEnum FridgeType
        {
            get { return fridgeType; }
            set
            {
                if (object.Equals(fridgeType, value))
                    return;

                fridgeType = value;
                RaisePropertyChanged(() => FridgeType);
            }
        }

        #endregion

        #region constructor and initialization
        public MainViewModel(
            IUserDialogs dialogs,
            IFluidService fluidSvc,
            IKnownDevicesService knownSvc,
            IHistoryStorageService historySvc) : base(dialogs)
        {
            _historyService = historySvc;
            _fluidService = fluidSvc;
            _knownService = knownSvc;
            // Read before the subscriptions and the GetDeviceInfo lookup below, which both depend
            // on it.
            _deviceId = _fluidService.DeviceId;

            // Each handle is kept in a field so that Dispose can release it later.
            _eventDeviceInfoUpdated = new WeakEventSubscription<IKnownDevicesService, DeviceInfoArgs>(_knownService, nameof(_knownService.DeviceInfoUpdated), OnDeviceInfoUpdated);
            _eventProtocolError = new WeakEventSubscription<IFluidService, RawDataArgs>(_fluidService, nameof(_fluidService.ProtocolError), OnProtocolError);
            _eventUnknownDataReceived = new WeakEventSubscription<IFluidService, RawDataArgs>(_fluidService, nameof(_fluidService.UnknownDataReceived), OnUnknownDataReceived);
            IBluetoothLE ble = CrossBluetoothLE.Current;
            IAdapter adapter = CrossBluetoothLE.Current.Adapter;

            _eventBluetoothState = new WeakEventSubscription<IBluetoothLE, BluetoothStateChangedArgs>(ble, nameof(ble.StateChanged), OnStateChanged);
            _eventDeviceConnectionLost = new WeakEventSubscription<IAdapter, DeviceErrorEventArgs>(adapter, nameof(adapter.DeviceConnectionLost), OnDeviceConnectionLost);
            _eventDeviceDisconnected = new WeakEventSubscription<IAdapter, DeviceEventArgs>(adapter, nameof(adapter.DeviceDisconnected), OnDeviceDisconnected);
            _eventDeviceConnected = new WeakEventSubscription<IAdapter, DeviceEventArgs>(adapter, nameof(adapter.DeviceConnected), OnDeviceConnected);
            // Null means the device is not known yet, and Serial and FridgeType keep their
            // defaults until OnDeviceInfoUpdated fires; Item1 holds the serial and Item2 the
            // fridge type.
            var info = _knownService.GetDeviceInfo(_deviceId);
            if(info != null)
            {
                Serial = info.Item1;
                FridgeType = info.Item2;
            }
        }

        void OnDeviceInfoUpdated(object sender, DeviceInfoArgs e)
        {
            Serial = e.Serial;
            FridgeType = e.Type;
        }

        void OnUnknownDataReceived(object sender, RawDataArgs e)
        {
            var data = UTF8Encoding.UTF8.GetString(e.Data);
        }

        /// <summary>
        /// Seeds BluetoothStatus and DeviceStatus from the adapter so the view is correct before
        /// any state event arrives; later changes come through OnStateChanged, OnDeviceConnected
        /// and OnDeviceDisconnected.
        /// </summary>
        public override async void Start()
        {
            base.Start();

            BluetoothStatus = CrossBluetoothLE.Current.State;
            // CurrentDevice is looked up once, so a link that drops meanwhile cannot make it null
            // between the check and the read.
            var device = CurrentDevice;
            if(device == null)
            {
                DeviceStatus = DeviceState.Disconnected;
            }
            else
            {
                DeviceStatus = device.State;
            }
        }
        #endregion

        #region Events
        void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            BluetoothStatus = e.NewState;
        }

        /// <summary>
        /// Any protocol error ends the session: DoDisconnect tears down the link and shows the
        /// dashboard.
        /// </summary>
        async void OnProtocolError(object sender, RawDataArgs e)
        {
            var data = UTF8Encoding.UTF8.GetString(e.Data);
            await DoDisconnect<DashboardViewModel>();
        }

        async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs args)
        {
            // The adapter raises this event for every device, so the id check limits it to this
            // screen's device.
            if (args.Device.Id != _deviceId)
                return;
            await DoDisconnect<DashboardViewModel>();
        }

        void OnDeviceConnected(object sender, DeviceEventArgs args)
        {
            if (args.Device.Id != _deviceId)
                return;
            // Takes the state from the device object rather than assuming Connected, so
            // DeviceStatus matches what the adapter reports.
            DeviceStatus = args.Device.State;
        }

        void OnDeviceDisconnected(object sender, DeviceEventArgs args)
        {
            if (args.Device.Id != _deviceId)
                return;
            DeviceStatus = args.Device.State;
        }

        #endregion

        #region User Commands

        /// <summary>
        /// A new command object is created on each get.
        /// </summary>
        public IMvxCommand ShowFirstDetailCommand
        {
            get { return new MvvmCross.Core.ViewModels.MvxCommand(DoShowFirstDetail); }
        }

        void DoShowFirstDetail()
        {
        }

        public ICommand GetHistoryCommand
        {
            get { return new MvxAsyncCommand(OnGetHistoryAsync); }
        }
        async Task OnGetHistoryAsync()
        {
            try
            {
                //Only if connected
                if (DeviceStatus != DeviceState.Connected)
                    return;
                // The lambda shows an error and returns false when history for this serial is
                // already stored, and returns true after a download; if the device's info is
                // unknown, it throws.
                await this.ShowLoadingForLongOperationAsync(async () =>
                {
                    var info = _knownService.GetDeviceInfo(_deviceId);
                    if(info == null)
                        throw new Exception($"Serial number not known for device: {_deviceId}");
                    var serial = info.Item1;
                    // The check is keyed by the serial number, not by the device id.
                    var alreadyExists = await _historyService.HistoryAlreadyExistsAsync(serial);
                    if(alreadyExists)
                    {
						ShowError(CoreResources.history_already_present);
                        return false;
                    }
                    await _fluidService.DownloadHistoryAsync().ConfigureAwait(false);
                    return true;
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public ICommand ConnectCommand
        {
            get { return new MvxAsyncCommand(OnConnectAsync); }
        }
        async Task OnConnectAsync()
        {
            try
            {
                //Only if disconnected
                if (DeviceStatus == DeviceState.Connected)
                    return;
                var device = CrossBluetoothLE.Current.GetDiscoveredDevice(_deviceId);
                // Set before the await so the UI shows progress; success is not set here but
                // arrives through OnDeviceConnected.
                DeviceStatus = DeviceState.Connecting;
                await CrossBluetoothLE.Current.Adapter.ConnectToDeviceAync(device).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A failed attempt does not stay Connecting, so the UI stops showing progress.
                DeviceStatus = DeviceState.Disconnected;
                HandleException(ex);
            }
        }

        public ICommand DisconnectCommand
        {
            get { return new MvxAsyncCommand(OnDisconnectAsync); }
        }
        /// <summary>
        /// A user disconnect returns to discovery, while protocol errors and lost connections go to
        /// the dashboard.
        /// </summary>
        Task OnDisconnectAsync()
        {
            return DoDisconnect<DiscoveryViewModel>();
        }

        async Task DoDisconnect<TViewModel>() where TViewModel:IMvxViewModel
        {
            try
            {
                // Captured before DeInitializeAsync so the disconnect targets this device; a null
                // result skips only the adapter call.
                var device = CrossBluetoothLE.Current.GetConnectedDevice(_deviceId);
                await _fluidService.DeInitializeAsync().ConfigureAwait(false);
                if (device != null)
                    await CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(device).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Runs even when de-initialisation or the disconnect throws, so the screen still
                // leaves with DeviceStatus Disconnected and its subscriptions released.
                DeviceStatus = DeviceState.Disconnected;
                // Subscriptions are released before navigating, so later adapter or fluid events
                // no longer reach this instance and cannot start DoDisconnect again.
                Dispose();
                this.ShowViewModel<TViewModel>();
            }
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Passes false, so the finaliser releases none of the subscription handles.
        /// </summary>
        ~MainViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each handle is set to null after release, so a second call, for example after
        /// DoDisconnect has already run, does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _eventDeviceInfoUpdated?.Dispose();
                _eventDeviceInfoUpdated = null;

                _eventProtocolError?.Dispose();
                _eventProtocolError = null;

                _eventUnknownDataReceived?.Dispose();
                _eventUnknownDataReceived = null;

                _eventBluetoothState?.Dispose();
                _eventBluetoothState = null;

                _eventDeviceConnectionLost?.Dispose();
                _eventDeviceConnectionLost = null;

                _eventDeviceDisconnected?.Dispose();
                _eventDeviceDisconnected = null;

                _eventDeviceConnected?.Dispose();
                _eventDeviceConnected = null;
            }
        }
        #endregion
    }
}
