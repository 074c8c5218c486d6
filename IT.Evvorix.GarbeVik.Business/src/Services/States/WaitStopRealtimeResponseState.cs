/*
 * Handles the reply line to the realtime stop command: only an exact OK returns to IdleState,
 * ERROR or UNSUPPORTED move to ProtocolErrorState, and any other line, such as OK with
 * tab-separated fields, is reported as unknown.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.Business.Enums;


namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	public class WaitStopRealtimeResponseState : WaitResponseAbstractState
	{

		public WaitStopRealtimeResponseState(List<byte> data) : base(data)
		{

		}

		protected override void OnReceivedLineResponse(IContext ctx, string line)
		{
			_buffer.RemoveRange(0, line.Length);
			Payload = new RawDataPayload(line);

			line = line.Replace(NEW_LINE_DELIMITERS, "");
			// Matching is on the whole line with every \r\n removed, so any extra text after OK
			// makes the reply unknown.
			switch (line)
			{
				case OK_RESPONSE:
					ctx.ChangeState(new IdleState(_buffer));
					return;
				case ERROR_RESPONSE:
					ctx.ChangeState(new ProtocolErrorState(Payload as RawDataPayload, _buffer));
					return;
				case UNSUPPORTED_RESPONSE:
					ctx.ChangeState(new ProtocolErrorState(Payload as RawDataPayload, _buffer));
					return;

				default:
					ctx.OnReceivedUnknownPayload(Payload as RawDataPayload);
					return;
			}
		}
	}
}
