using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Helpers;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	/// <summary>
	/// Resting state: starts realtime or history requests and forwards commands that expect no
	/// reply.
	/// </summary>
	public class IdleState : AbstractState
	{
		public IdleState(List<byte> data) : base(data)
		{
			
		}

		public override async Task StartRealtimeActionAsync(IContext ctx)
		{

			// State changes before sending so a fast reply is parsed by the waiting state, not
			// ignored here.
			ctx.ChangeState(new WaitStartRealtimeResponseState(_buffer));
			// Subscribing before the send guarantees the next StateChanged is not missed.
			var changedStateTask = Nito.AsyncEx.AsyncFactory<StateArgs>.FromEvent(
										ctx, "StateChanged");
			await ctx.SendStartRealtimeUpdatesAsync().ConfigureAwait(false);

			// Completes on the next state change, whether it is success, error or timeout.
			await changedStateTask;
		}

		public override async Task GetHistoryActionAsync(IContext ctx, Guid aDeviceId)
		{
			ctx.ChangeState(new WaitGetHistoryResponseState(_buffer));
			var changedStateTask = Nito.AsyncEx.AsyncFactory<StateArgs>.FromEvent(
										ctx, "StateChanged");
			// The change after it is subscribed to inside the raise of the first one, before the
			// download state is entered, so a download that ends while the send is still returning
			// is not missed.
			var nextChangedStateTask = changedStateTask.ContinueWith(t => Nito.AsyncEx.AsyncFactory<StateArgs>.FromEvent(
										ctx, "StateChanged"), TaskContinuationOptions.ExecuteSynchronously).Unwrap();
			await ctx.SendDownloadHistoryAsync().ConfigureAwait(false);

			var waitResponse = await changedStateTask;
			// se torniamo in ricezione dati history, allora attendiamo il cambio stato dopo l'ultimo
			if (waitResponse.State is ReceiveHistoryState)
			{
				// A successful reply only moves into the download state; the task ends at the
				// change after it, which is idle, error or timeout.
				await nextChangedStateTask.ConfigureAwait(false);
			}

		}

		public override Task GenericCommandWithoutResponseActionAsync(IContext ctx, FluidCommand cmd)
		{
			return ctx.SendGenericCommandWithoutResponseAsync(cmd);
		}

		public override void TryCompletePayload(IContext ctx)
		{
			return;
		}

	}
}
