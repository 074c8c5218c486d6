/*
 * Reports a failed or timed-out exchange: Enter passes the stored raw payload to OnProtocolError,
 * and with no action overridden every AbstractState action method throws here.
 */
using System.Collections.Generic;

using IT.Evvorix.GarbeVik.Business.Services.Payloads;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	public class ProtocolErrorState : AbstractState
	{

		public ProtocolErrorState(RawDataPayload payload, List<byte> data) : base(data)
		{
			Payload = payload;
		}

		public override void Enter(IContext ctx)
		{
			base.Enter(ctx);
			ctx.OnProtocolError(Payload as RawDataPayload);
		}

		public override void TryCompletePayload(IContext ctx)
		{
			return;
		}
	}
}
