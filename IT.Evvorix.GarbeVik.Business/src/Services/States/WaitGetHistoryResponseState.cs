/*
 * Handles the single reply line to the history download command, which the base class cuts from
 * the buffer. An OK line with a serial moves to ReceiveHistoryState on the same buffer; a bare OK,
 * ERROR or UNSUPPORTED moves to ProtocolErrorState; any other line is reported as unknown and the
 * state keeps waiting.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.Business.Enums;


namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	public class WaitGetHistoryResponseState : WaitResponseAbstractState
	{
		private int _entriesToRead;

		public WaitGetHistoryResponseState(List<byte> data) : base(data)
		{

		}

		protected override void OnReceivedLineResponse(IContext ctx, string line)
		{
			// The line's character count is its byte count, since the buffer is decoded one
			// character per byte.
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
				case OK_RESPONSE:
					// A bare "OK" carries no device serial, which the download needs.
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

			// For OK\tSN01\r\n the stripped line splits into OK and SN01, so the serial is SN01.
			var strDeviceSerial = args[1];
			var type = FridgeTypeEnum.Unknown;
			if(args.Length >= 3)
			{
				Enum.TryParse<FridgeTypeEnum>(args[2], out type);
			}
			// The same buffer is handed on, so history bytes that arrived with the reply are
			// parsed by ReceiveHistoryState.
			ctx.ChangeState(new ReceiveHistoryState(_buffer, strDeviceSerial));
		}


	}
}
