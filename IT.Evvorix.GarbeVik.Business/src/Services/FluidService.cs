using System.Collections.Generic;
using IT.Evvorix.GarbeVik.Business.Helpers;
using IT.Evvorix.GarbeVik.Business.Mappers;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.Business.Services.States;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.TIOService.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using PellaVia.Portable.Serialization;
using PellaVia.Portable.Support.Events;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    /// <summary>
    /// Implementacion de la interfaz FluidService
    /// </summary>
    public class FluidService : IFluidService, IContext
    {
        /// <summary>
        /// Handle for the chunk subscription; disposing it in DeInitializeAsync stops the
        /// forwarding.
        /// </summary>
        private IDisposable _eventDataBlockReceived;

        private static SerializationJson _serializer = new SerializationJson();
        private ITioService _tioService;
        private IKnownDevicesService _knownDevices;
        /// <summary>
        /// Holds the latest measure for each Id seen since InitializeAsync; it is null before
        /// initialization and after DeInitializeAsync.
        /// </summary>
        private List<Measure> _lastKnownRegValues;
        /// <summary>
        /// Device whose info was last stored in _knownDevices; Guid.Empty makes the next realtime
        /// payload store it.
        /// </summary>
        private Guid _lastDeviceId = Guid.Empty;

        private event EventHandler<MeasuresRealtimeArgs> _realtimeReceived;
        /// <inheritdoc/>
		public event EventHandler<MeasuresRealtimeArgs> RealtimeReceived
        {
            add
            {
                _realtimeReceived += value;
                // A late subscriber receives the cached values at once, through its own handler
                // only, instead of waiting for the next payload; a null or empty cache sends
                // nothing.
                if (_lastKnownRegValues?.Count > 0)
                {
                    value(this,new MeasuresRealtimeArgs(DeviceId,_lastKnownRegValues));
                }
            }
            remove
            {
                _realtimeReceived -= value;
            }
        }


        /// <inheritdoc/>
        public event EventHandler<MeasuresHistoryArgs> HistoryReceived;
        /// <inheritdoc/>
        public event EventHandler<RawDataArgs> ProtocolError;
        /// <inheritdoc/>
        public event EventHandler<RawDataArgs> UnknownDataReceived;
        /// <inheritdoc/>
        public event EventHandler<StateArgs> StateChanged;


        /// <inheritdoc/>
        public IState CurrentState { get; private set; }


        /// <inheritdoc/>
        public Guid DeviceId => _tioService.DeviceId;

        /// <inheritdoc/>
        public FluidService(ITioService tioService, IKnownDevicesService knownService)
        {
            _knownDevices = knownService;
            _tioService = tioService;
        }

        private void OnDataBlockReceived(object sender, ReceivedChunkEventArgs e)
        {
            // Chunks that arrive while there is no current state are dropped.
            CurrentState?.IncomingChunk(this, e.Bytes);
        }

        /// <inheritdoc/>
        public async Task InitializeAsync(Plugin.BLE.Abstractions.Contracts.IDevice aDevice)
        {
            // Tears down any previous subscription, state and link first, so repeated calls don't
            // stack subscriptions.
            await DeInitializeAsync().ConfigureAwait(false);
            _lastDeviceId = Guid.Empty;
            _lastKnownRegValues = new List<Measure>();
            _eventDataBlockReceived = new WeakEventSubscription<ITioService, ReceivedChunkEventArgs>(_tioService, "DataChunkReceived", OnDataBlockReceived);
            // The Idle state is in place before the link is initialized, so chunks received during
            // initialization already have a state to handle them.
            ChangeState(new IdleState(new List<byte>()));
            await _tioService.InitializeAsync(aDevice);

            //pausamos dos segundos para que el servicio aplique los cambios
            await Task.Delay(2000);
        }

        /// <inheritdoc/>
        protected virtual void OnStateChanged(object sender, StateArgs e)
        {
            StateChanged?.Invoke(this, e);
        }

        /// <inheritdoc/>
        public Task DeInitializeAsync()
        {
            _eventDataBlockReceived?.Dispose();
            _eventDataBlockReceived = null;

            // The state is disposed and cleared before ChangeState(null), so Exit is not called on
            // a disposed state and StateChanged fires with both previous and new state null.
            CurrentState?.Dispose();
            CurrentState = null;
            ChangeState(null);

            _lastKnownRegValues = null;

            return _tioService.DeInitializeAsync();
        }


        /// <inheritdoc/>
        public Task StartRealtimeUpdatesAsync()
        {
            return CurrentState?.StartRealtimeActionAsync(this);
        }

        /// <inheritdoc/>
        public Task StopRealtimeUpdatesAsync()
        {
            return CurrentState?.StopRealtimeActionAsync(this);
        }

        /// <inheritdoc/>
        public async Task DownloadHistoryAsync()
        {
            // In realtime mode, streaming is stopped, history is fetched by re-entering this
            // method, and streaming restarts after 5 s. The re-entry takes the else branch only if
            // stopping has left CurrentState as something other than ReceiveRealTimeState.
            if (CurrentState is ReceiveRealTimeState)
            {
                await StopRealtimeUpdatesAsync().ConfigureAwait(false);
                //Pausamos dos segundos para dar tiempo a apagarlo.
                await Task.Delay(2000);

                await DownloadHistoryAsync().ConfigureAwait(false);
                await Task.Delay(5000);

                await StartRealtimeUpdatesAsync().ConfigureAwait(false);
            }
            else
            {
                if (CurrentState == null)
                {
                    return;
                }
                await CurrentState?.GetHistoryActionAsync(this,DeviceId);


                // The delete-history command goes out only after the history request, through the
                // same state.
                var command = FluidCommandFactory.CreateDeleteHistoryCommand();
                await CurrentState?.GenericCommandWithoutResponseActionAsync(this, command);
            }
        }

        /// <inheritdoc/>
        public Task GenericCommandWithoutResponseAsync(FluidCommand command)
        {
            return CurrentState?.GenericCommandWithoutResponseActionAsync(this, command);
        }

        /// <inheritdoc/>
        public void Reset()
        {
            ChangeState(new IdleState(new List<byte>()));
        }

        /// <inheritdoc/>
        public void ChangeState(IState newState)
        {
            // Order: the old state's Exit, the swap, StateChanged with both states, then the new
            // state's Enter; a null newState only clears the state.
            var prevState = CurrentState;
            CurrentState?.Exit(this);
            CurrentState = newState;
            OnStateChanged(this,new Services.StateArgs(prevState,newState));
            newState?.Enter(this);
        }
        private Task SerializeCommandAndSendAsync(FluidCommand command)
        {
            var msg = _serializer.Serialize(command);

            // The serialized command text is encoded as ASCII before it is sent.
            var bytes = Portable.Text.Encoding.ASCII.GetBytes(msg);
            return _tioService.SendDataAsync(bytes);
        }
        /// <inheritdoc/>
        public Task SendStartRealtimeUpdatesAsync()
        {
            var command = FluidCommandFactory.CreateRealtimeStartCommand();
            return SerializeCommandAndSendAsync(command);
        }

        /// <inheritdoc/>
        public Task SendStopRealtimeUpdatesAsync()
        {
            var command = FluidCommandFactory.CreateRealtimeStopCommand();
            return SerializeCommandAndSendAsync(command);
        }

        /// <inheritdoc/>
        public Task SendDownloadHistoryAsync()
        {
            var command = FluidCommandFactory.CreateGetHistoryCommand();
            return SerializeCommandAndSendAsync(command);
        }

        /// <inheritdoc/>
        public Task SendGenericCommandWithoutResponseAsync(FluidCommand command)
        {
            return SerializeCommandAndSendAsync(command);
        }

        /// <inheritdoc/>
        public void OnReceivedHistoryPayload(HistoryPayload aPayload)
        {
            var args = new MeasuresHistoryArgs(DeviceId,aPayload.History, aPayload.IsLastPayload);
            HistoryReceived?.Invoke(this, args);
        }

        /// <inheritdoc/>
        public void OnReceivedRealTimePayload(RealtimeDataPayload aPayload)
        {
            // Keeps one entry per Id with the newest value: cached entries whose Id is in the
            // snapshot are removed (Except also collapses duplicate Ids), then the snapshot is
            // appended. A cache of {1:a,2:b} plus a snapshot of {2:c,3:d} gives {1:a,2:c,3:d}.
            // Subscribers get only the snapshot, not the merged cache.
            _lastKnownRegValues = _lastKnownRegValues.Except(aPayload.Snapshot, new MeasuresComparer()).ToList();
            _lastKnownRegValues.AddRange(aPayload.Snapshot);

            var args = new MeasuresRealtimeArgs(DeviceId,aPayload.Snapshot);
            _realtimeReceived?.Invoke(this, args);

            // Device info is stored once per device per initialization, not on every payload.
            if (_lastDeviceId != DeviceId)
            {
                _lastDeviceId = DeviceId;
                _knownDevices.SetDeviceInfo(DeviceId, aPayload.DeviceSerial, aPayload.Type);
            }
        }

        /// <inheritdoc/>
        public void OnReceivedUnknownPayload(RawDataPayload aPayload)
        {
            var args = new RawDataArgs(DeviceId, aPayload.Data);
            UnknownDataReceived?.Invoke(this, args);
        }

        /// <inheritdoc/>
        public void OnProtocolError(RawDataPayload aPayload)
        {
            var args = new RawDataArgs(DeviceId, aPayload.Data);
            ProtocolError?.Invoke(this, args);
        }
    }
}
