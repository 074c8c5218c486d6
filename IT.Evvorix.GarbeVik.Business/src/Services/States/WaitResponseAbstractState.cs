using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using System.Reactive.Linq;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	/// <summary>
	/// Waits for a single text reply line ending in CR LF, classifies it by its first known
	/// keyword, and gives up after 30 seconds.
	/// </summary>
	public abstract class WaitResponseAbstractState : AbstractState, IDisposable
	{
		protected const Char PARAM_DELIMITER = '\t';
		protected const string NEW_LINE_DELIMITERS = "\r\n";

		protected const string OK_RESPONSE = "OK";
		protected const string ERROR_RESPONSE = "ERROR";
		protected const string UNSUPPORTED_RESPONSE = "UNSUPPORTED";

		/// <summary>
		/// "OK" is matched only when followed by a tab or by CR LF, so text merely containing those
		/// letters is not taken for a reply.
		/// </summary>
		private string[] _KNOWN_RESPONSES = {ERROR_RESPONSE, OK_RESPONSE + PARAM_DELIMITER, OK_RESPONSE + NEW_LINE_DELIMITERS, UNSUPPORTED_RESPONSE};

		static readonly TimeSpan _DISCONNECT_TIMEOUT = TimeSpan.FromSeconds(30);

		private IDisposable _timer;


		public WaitResponseAbstractState(List<byte> bytes) : base(bytes)
		{
		}

		private void StartTimeoutTimer(IContext ctx)
		{
			if (_timer != null)
				return;
			// On expiry the whole unread buffer becomes the error payload; Exit cancels the timer
			// before any other state takes over.
			_timer = Observable.Timer(_DISCONNECT_TIMEOUT).Subscribe(x =>
			{
				Payload = new RawDataPayload(_buffer.ToArray());
				ctx.ChangeState(new ProtocolErrorState(Payload as RawDataPayload, _buffer));
			});
		}

		private void StopTimeoutTimer()
		{
			_timer?.Dispose();
			_timer = null;
		}

		private String TakeLine(String str, String customDelimiters, bool includeDelimiters = true)
		{
			var i = str.IndexOf(customDelimiters);
			if (i < 0)
				return null;
			else
			{
				if (includeDelimiters)
				{
					return str.Substring(0, i + customDelimiters.Length);
				}
				else
				{
					return str.Substring(0, i);
				}
			}

		}

		private String TakeLine(String str, Boolean includeDelimiters = true)
		{
			return TakeLine(str, NEW_LINE_DELIMITERS, includeDelimiters);
		}

		private int FindIndexOfFirstKnownResponse(string line)
		{
			var minIndex = Int32.MaxValue;

			foreach(string resp in _KNOWN_RESPONSES)
			{
				int index = line.IndexOf(resp);
				if (index >= 0 && index < minIndex)
				{
					minIndex = index;
				}
			}
			// -1 means none of the known replies appears anywhere in the line.
			if (minIndex == Int32.MaxValue)
				return -1;
			return minIndex;
		}

		public sealed override void TryCompletePayload(IContext ctx)
		{
			bool completedPayload = false;
			// Lines with no known reply are discarded one at a time until a reply is found or no
			// complete line remains.
			do
			{
				var wbString = GetWholeBufferAsString();

				var line = TakeLine(wbString);

				if (line == null)
				{
					return;
				}

				var indexFirstResponse = FindIndexOfFirstKnownResponse(line);

				if (indexFirstResponse < 0)
				{
					_buffer.RemoveRange(0, line.Length);
					Payload = new RawDataPayload(line);
					ctx.OnReceivedUnknownPayload(Payload as RawDataPayload);
				}
				else
				{
					// Text in front of the reply on the same line, e.g. "xyOK\r\n" yields "xy" as
					// unknown and "OK\r\n" as the reply.
					if (indexFirstResponse > 0)
					{
						var header = line.Substring(0, indexFirstResponse);
						// The buffer is decoded one character per byte, so characters and bytes agree.
						_buffer.RemoveRange(0, indexFirstResponse);
						Payload = new RawDataPayload(header);
						ctx.OnReceivedUnknownPayload(Payload as RawDataPayload);
						line = line.Substring(indexFirstResponse);
					}

					OnReceivedLineResponse(ctx, line);
					completedPayload = true;
				}

			} while (!completedPayload);

		}

		public override void Enter(IContext ctx)
		{
			// Started once per state object, before base.Enter, so the Exit of a reply handled there
			// stops it; a second Enter finds the timer already set and skips it.
			StartTimeoutTimer(ctx);
			// base.Enter parses first, so a complete reply already buffered is handled before the
			// clear below; anything left over is discarded, unless that reply has switched state
			// (Exit cleared the timer) and the bytes belong to the next state. Both hold the lock
			// of IncomingChunk, so a chunk being parsed is not cut under it.
			lock (_buffer)
			{
				base.Enter(ctx);
				if (_timer != null && _buffer.Count > 0)
				{
					_buffer.RemoveRange(0, _buffer.Count);
				}
			}

		}

		public override void Exit(IContext ctx)
		{
			base.Exit(ctx);
			StopTimeoutTimer();
		}

		~WaitResponseAbstractState()
		{
			Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if(disposing)
			{
				_timer?.Dispose();
				_timer = null;
			}
		}
		protected abstract void OnReceivedLineResponse(IContext ctx, string line);
	}
}
