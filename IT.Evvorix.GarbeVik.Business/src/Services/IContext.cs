/*
 * Context side of the IState objects, which receive it in each of their own methods. A state can
 * switch to another state through ChangeState. It reports history, realtime, unknown or faulty
 * payloads through the OnReceived and OnProtocolError callbacks, and sends commands through the
 * Send methods.
 */
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.Business.Services.States;
using System;
using System.Threading.Tasks;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    public interface IContext
    {
        event EventHandler<StateArgs> StateChanged;
        void ChangeState(IState newState);
        void Reset();

        void OnReceivedHistoryPayload(HistoryPayload aPayload);
        void OnReceivedRealTimePayload(RealtimeDataPayload aPayload);
        void OnReceivedUnknownPayload(RawDataPayload aPayload);
        void OnProtocolError(RawDataPayload aPayload);

        // REALTIME
        Task SendStartRealtimeUpdatesAsync();
        Task SendStopRealtimeUpdatesAsync();
        // HISTORY
        Task SendDownloadHistoryAsync();
        // GENERIC
        Task SendGenericCommandWithoutResponseAsync(FluidCommand command);
    }
}
