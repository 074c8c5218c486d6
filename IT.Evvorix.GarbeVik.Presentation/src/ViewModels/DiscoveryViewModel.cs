/*
 * Drives Bluetooth LE discovery of devices advertising the TIO service and hands the chosen device
 * to the fluid service before navigating to the main view model. The constructor sets a one-minute
 * scan timeout and subscribes to adapter timeout, Bluetooth state and device-found events; Dispose
 * releases the three subscriptions. Starting a scan resets DiscoveredDevices to an empty
 * collection, and discovery events then append to it. ScanInProgress gates start and stop and is
 * cleared by a stop, by a timeout, by Bluetooth leaving the On state, and by a selection.
 * Selecting a device stops scanning, connects, initializes the service and navigates; on failure
 * the list is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using PellaVia.Portable.Support.Events;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.TIOService.Constants;
using MvvmCross.Core.ViewModels;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    /// <summary>
    ///     Control the process to discovery devices
    /// </summary>
    public class DiscoveryViewModel : BaseViewModel, IDisposable
    {
        #region Events

        /// <summary>
        /// Tokens for the three subscriptions made in the constructor; Dispose disposes and nulls
        /// each one.
        /// </summary>
        private IDisposable _eventBluetoothState;
        private IDisposable _eventDeviceFound;
        private IDisposable _eventScanTimeout;

        #endregion

        #region Services 

        /// <summary>
        ///     Service to communicate with Welletec device.
        /// </summary>
        private IFluidService _fluidService;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets a value indicating whether scan for Welletec devices is in progress.
        /// </summary>
        /// <value><c>true</c> if this instance is scan in progress; otherwise, <c>false</c>.</value>
        private bool _scanInProgress;
        /// <summary>
        /// Set true only by OnStartScanAsync after its guards pass; a start is refused while it is
        /// true and a stop is refused while it is false.
        /// </summary>
        public bool ScanInProgress
        {
            get { return _scanInProgress; }
            private set
            {
                if (Equals(_scanInProgress, value))
                {
                    return;
                }
                _scanInProgress = value;
                RaisePropertyChanged(() => ScanInProgress);
            }
        }

        /// <summary>
        ///     Gets the status of the Bluetooth adapter.
        /// </summary>
        /// <value>The bluetooth status.</value>
        private BluetoothState _bluetoothStatus;
        /// <summary>
        /// Seeded from the adapter in the constructor and afterwards updated only by
        /// OnBluetoothStateChanged; a scan starts only while it is On.
        /// </summary>
        public BluetoothState BluetoothStatus
        {
            get { return _bluetoothStatus; }
            private set
            {
                if (Equals(_bluetoothStatus, value))
                {
                    return;
                }
                _bluetoothStatus = value;
                RaisePropertyChanged(() => BluetoothStatus);
            }
        }

        /// <summary>
        ///     Gets the Welletec devices discovered.
        /// </summary>
        /// <value>The discovered devices.</value>
        private ObservableCollection<IDevice> _discoveredDevices;
        /// <summary>
        /// Null until the first scan. Each start replaces it with a fresh collection, a stop that
        /// found nothing sets it back to null, and a failed selection nulls it, so consumers must
        /// handle both null and empty.
        /// </summary>
        public ObservableCollection<IDevice> DiscoveredDevices
        {
            get { return _discoveredDevices; }
            private set
            {
                if (ReferenceEquals(_discoveredDevices, value))
                {
                    return;
                }
                _discoveredDevices = value;
                RaisePropertyChanged(() => DiscoveredDevices);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="DiscoveryViewModel" /> class.
        /// </summary>
        public DiscoveryViewModel(IUserDialogs dialogs, IFluidService aFluidService) : base(dialogs)
        {
            // The value is in milliseconds, so a scan ends after one minute and
            // OnScanTimeoutElapsed then runs the stop command.
            CrossBluetoothLE.Current.Adapter.ScanTimeout = 60000;
            BluetoothStatus = CrossBluetoothLE.Current.State;
            _fluidService = aFluidService;
            var ble = CrossBluetoothLE.Current;
            // Each subscription names its event by string through nameof, and the result is kept
            // in a field so Dispose can release it.
            _eventScanTimeout = new WeakEventSubscription<IAdapter>(ble.Adapter, nameof(ble.Adapter.ScanTimeoutElapsed), new EventHandler(OnScanTimeoutElapsed));
            _eventBluetoothState = new WeakEventSubscription<IBluetoothLE, BluetoothStateChangedArgs>(ble, nameof(ble.StateChanged), new EventHandler<BluetoothStateChangedArgs>(OnBluetoothStateChanged));
            _eventDeviceFound = new WeakEventSubscription<IAdapter, DeviceEventArgs>(ble.Adapter, nameof(ble.Adapter.DeviceDiscovered), new EventHandler<DeviceEventArgs>(OnDeviceDiscovered));
        }

        private void OnScanTimeoutElapsed(object sender, EventArgs e)
        {
            // StopScanCommand builds a new command on every read. A timeout therefore follows the
            // same path as a user stop, including its ScanInProgress check and its nulling of an
            // empty list.
            StopScanCommand.Execute(null);
        }

        private void OnBluetoothStateChanged(object src, BluetoothStateChangedArgs args)
        {
            BluetoothStatus = args.NewState;
            // Here the flag is cleared directly rather than through the stop command, the stop
            // task is not awaited, and devices already found stay in the list.
            if (args.NewState != BluetoothState.On && ScanInProgress)
            {
                ScanInProgress = false;
                CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync();
            }
        }

        private void OnDeviceDiscovered(object src, DeviceEventArgs args)
        {
            // The null-conditional drops devices reported while the list is null, e.g. after a
            // stop that found nothing.
            DiscoveredDevices?.Add(args.Device);
            DumpAdvertisementRecords(args.Device.AdvertisementRecords);
        }

        #endregion

        #region Public Methods

        public override async void Start()
        {
            // Start is async void, so nothing can observe a failure; the catch below sends it to
            // HandleException instead.
            base.Start();
            try
            {
                await BLEPermissionsAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        #endregion
          
        async Task BLEPermissionsAsync()
        {
            var locationStatus = await
                CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).ConfigureAwait(false);
            switch (locationStatus)
            {
                // Disabled means the platform has no location support; the exception reaches
                // Start's catch.
                case PermissionStatus.Disabled:
                    throw new Exception("This device doesn't support Location feature");
                case PermissionStatus.Denied:
                // Denied or Unknown leads to a permission request, while Granted and the other
                // statuses fall through without action.
                case PermissionStatus.Unknown:
                    bool shouldShowRationale = await
                        CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location).ConfigureAwait(false);

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    locationStatus = results[Permission.Location];
                    break;
            }
        }

        void DumpAdvertisementRecords(IList<AdvertisementRecord> list)
        {
            foreach (AdvertisementRecord element in list)
            {
                var str = Encoding.UTF8.GetString(element.Data, 0, element.Data.Length);
            }
        }

        #region Command StartScan

        /// <summary>
        ///     The Start scan command
        /// </summary>
        public ICommand StartScanCommand => new MvxAsyncCommand(OnStartScanAsync);

        /// <summary>
        /// The local flag records whether this call set ScanInProgress, which decides whether the
        /// catch must undo it.
        /// </summary>
        private async Task OnStartScanAsync()
        {
            bool started = false;
            try
            {
                // Both guards throw before the flag is set, so a refused start only reports the
                // error.
                if (ScanInProgress)
                {
                    throw new Exception("Scan is already in progress");
                }
                if (BluetoothStatus != BluetoothState.On)
                {
                    throw new Exception("Bluetooth is not ready");
                }

                ScanInProgress = true;
                started = true;


                // Set before scanning begins so discovery events have a list to add to; devices
                // from any previous scan are dropped here.
                DiscoveredDevices = new ObservableCollection<IDevice>();
                // The UUID filter limits results to devices advertising the TIO service.
                await CrossBluetoothLE.Current.Adapter.StartScanningForDevicesAsync(new[] { TioServiceUuid.TIO_SERVICE_UUID }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Resets ScanInProgress when this start failed after setting the flag; a start
                // refused by the guards leaves a running scan and its results alone.
                if (started)
                {
                    StopScanCommand.Execute(null);
                }
                HandleException(e);
            }
        }

        #endregion

        #region Command StopScan

        /// <summary>
        ///     The Stop scan command
        /// </summary>
        public ICommand StopScanCommand => new MvxAsyncCommand(OnStopScanAsync);

        private async Task OnStopScanAsync()
        {
            try
            {
                // Stopping while idle is reported through HandleException, including when the
                // timeout handler triggers this command.
                if (!ScanInProgress)
                {
                    throw new Exception("Scan is not in progress");
                }

                ScanInProgress = false;
                await CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().ConfigureAwait(false);
                // With a null list, null == 0 is false, so it stays null; a list with devices is
                // kept so one can be selected.
                if (DiscoveredDevices?.Count == 0)
                {
                    DiscoveredDevices = null;
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        #endregion

        #region Command SelectItem

        /// <summary>
        ///     The Select item command
        /// </summary>
        public ICommand SelectItemCommand => new MvxAsyncCommand<IDevice>(OnSelectItemCommand);

        private async Task OnSelectItemCommand(IDevice item)
        {
            try
            {
                // A null selection is ignored without an error.
                if (item == null)
                {
                    return;
                }
                // The steps run in order: scanning stops before connecting, and the fluid service
                // is initialized only with a connected device.
                await ShowLoadingForLongOperationAsync(async () =>
                {
                    // Cleared directly rather than through the stop command, so selecting while no
                    // scan runs raises no "not in progress" error.
                    ScanInProgress = false;
                    await CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().ConfigureAwait(false);
                    await CrossBluetoothLE.Current.Adapter.ConnectToDeviceAync(item).ConfigureAwait(false);
                    await _fluidService.InitializeAsync(item).ConfigureAwait(false);
                    return true;
                }).ConfigureAwait(false);
                // Reached only if no exception has come out of the awaited loading wrapper.
                ShowViewModel<MainViewModel>();
            }
            catch (Exception e)
            {
                // Discarding the list on failure means the user must scan again before choosing a
                // device.
                DiscoveredDevices = null;
                HandleException(e);
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        ///     Destructor.
        /// </summary>
        ~DiscoveryViewModel()
        {
            // Passes false, so the subscriptions are released only through an explicit Dispose
            // call.
            Dispose(false);
        }

        /// <summary>
        ///     Releases all the resources used by the current instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Override to release managed resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Each token is disposed and then nulled, so a second Dispose finds nulls and does
            // nothing.
            if (disposing)
            {
                _eventBluetoothState?.Dispose();
                _eventBluetoothState = null;

                _eventDeviceFound?.Dispose();
                _eventDeviceFound = null;

                _eventScanTimeout?.Dispose();
                _eventScanTimeout = null;
            }
        }

        #endregion
    }
}
