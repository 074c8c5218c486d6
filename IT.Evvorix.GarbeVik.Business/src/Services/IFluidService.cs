/*
 * Service bound to one BLE device through InitializeAsync and released with DeInitializeAsync. It
 * exposes the current IState and offers realtime start and stop, history download and generic
 * commands without response. Results come back through four events: realtime measures, history
 * measures, unknown data and protocol errors.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using IT.Evvorix.GarbeVik.Business.Services.States;
using IT.Evvorix.GarbeVik.Business.Models;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    public interface IFluidService
    {
        event EventHandler<MeasuresRealtimeArgs> RealtimeReceived;
        event EventHandler<MeasuresHistoryArgs> HistoryReceived;
        event EventHandler<RawDataArgs> UnknownDataReceived;
        event EventHandler<RawDataArgs> ProtocolError;

        Guid DeviceId { get; }
        Task InitializeAsync(IDevice aDevice);
        Task DeInitializeAsync();
        
        IState CurrentState { get; }

        // REALTIME
        Task StartRealtimeUpdatesAsync();
        Task StopRealtimeUpdatesAsync();
        // HISTORY
        Task DownloadHistoryAsync();
        // GENERIC
        Task GenericCommandWithoutResponseAsync(FluidCommand command);
    }
}
