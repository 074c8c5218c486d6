/*
 * Handles the reply line to the realtime start command: an OK line with a serial moves to
 * ReceiveRealTimeState with that serial and an optional type; ERROR, UNSUPPORTED or a bare OK move
 * to ProtocolErrorState; any other line is reported as unknown while the state keeps waiting for a
 * valid reply or its timeout.
 */
using System;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.Business.Enums;
using System.Collections.Generic;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	public class WaitStartRealtimeResponseState : WaitResponseAbstractState
	{
		public WaitStartRealtimeResponseState(List<byte> data) : base(data)
		{

		}

		protected override void OnReceivedLineResponse(IContext ctx, string line)
		{
			// The line still ends with \r\n here, so its terminator is removed from the buffer
			// too.
			_buffer.RemoveRange(0, line.Length);
			Payload = new RawDataPayload(line);

			line = line.Replace(NEW_LINE_DELIMITERS, "");
			var args = line.Split(PARAM_DELIMITER);
			if (args.Length < 1)
			{
				ctx.OnReceivedUnknownPayload(Payload as RawDataPayload);
				return;
			}
			var resp = args[0];
			switch (resp)
			{
				// A start reply needs the device serial as its second tab-separated field, e.g.
				// "OK\tABC\t1\r\n".
				case OK_RESPONSE:
					if (args.Length < 2)
					{
						ctx.ChangeState(new ProtocolErrorState(Payload as RawDataPayload, _buffer));
						return;
					}
					break;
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

			var strDeviceSerial = args[1];
			var type = FridgeTypeEnum.Unknown;
			if(args.Length >= 3)
			{
				// When a third field fails to parse, TryParse sets type to the enum's default
				// value rather than leaving Unknown.
				Enum.TryParse<FridgeTypeEnum>(args[2], out type);
			}
			ctx.ChangeState(new ReceiveRealTimeState(_buffer, strDeviceSerial, type));
		}
	}
}
