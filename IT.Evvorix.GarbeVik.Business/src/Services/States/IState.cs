/*
 * Behaviour of one protocol state. A state is told when it is entered and left, and receives user
 * actions and incoming byte chunks together with the IContext to act on. It also exposes a Payload
 * and can be disposed.
 */
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using System;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Extensions;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
    // interface State design pattern
    public interface IState : IDisposable
    {
        IPayload Payload { get; }

        void Enter(IContext ctx);

        void Exit(IContext ctx);

        Task GenericCommandWithoutResponseActionAsync(IContext ctx, FluidCommand cmd);

        Task StartRealtimeActionAsync(IContext ctx);

        Task StopRealtimeActionAsync(IContext ctx);

        Task GetHistoryActionAsync(IContext ctx, Guid aDeviceId);

        void IncomingChunk(IContext ctx, byte[] dataBlock);

        void TryCompletePayload(IContext ctx);
    }
}
