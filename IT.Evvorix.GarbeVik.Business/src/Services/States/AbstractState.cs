using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using System.Threading.Tasks;
using System.Text;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	/// <summary>
	/// Base for the link states: holds the receive buffer, turns each action the state does not
	/// allow into an exception, and tries to finish a payload whenever bytes arrive.
	/// </summary>
	public abstract class AbstractState : IState, IDisposable
	{

		public IPayload Payload { get; protected set; }
		protected List<Byte> _buffer = new List<byte>();

		public AbstractState(List<byte> bytes)
		{
			// The list passed in is shared, not copied, so bytes left over by one state are seen
			// by the next one built with it.
			_buffer = bytes;
		}

		public virtual void Enter(IContext ctx)
		{
			// Bytes already buffered before entering are parsed at once, not only on the next
			// chunk.
			TryCompletePayload(ctx);
		}

		public virtual void Exit(IContext ctx)
		{

		}

		public abstract void TryCompletePayload(IContext ctx);

		public virtual Task GenericCommandWithoutResponseActionAsync(IContext ctx, FluidCommand cmd)
		{
			throw new Exception("Incorrect state for GenericCommandWithoutResponseActionAsync:" + this);
		}

		public virtual Task GetHistoryActionAsync(IContext ctx, Guid aDeviceId)
		{
			throw new Exception("Incorrect state for GetHistoryActionAsync:" + this);
		}

		public virtual Task StartRealtimeActionAsync(IContext ctx)
		{
			throw new Exception("Incorrect state for StartRealtimeActionAsync: " + this);
		}

		public virtual Task StopRealtimeActionAsync(IContext ctx)
		{
			throw new Exception("Incorrect state for StopRealtimeActionAsync: " + this);
		}

		public void IncomingChunk(IContext ctx, byte[] dataBlock)
		{	
			// The shared buffer is locked, so a state entered on the caller's thread does not
			// change it while a chunk is parsed on the notification thread.
			lock (_buffer)
			{
				if (dataBlock != null && dataBlock.Length != 0)
				{
					_buffer.AddRange(dataBlock);
				}
				// Runs even on a null or empty chunk, so a caller can force a re-parse of what is
				// buffered.
				TryCompletePayload(ctx);
			}
		}

		public string GetWholeBufferAsString()
		{
			var arr = _buffer.ToArray();
			// Decodes the whole buffer each call, one character per byte (ISO-8859-1), so the
			// callers' character counts are byte counts even where binary records lie among the
			// ASCII reply lines.
			string s = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(arr, 0, arr.Length);
			return s;
		}	

		~AbstractState()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Drops only this state's reference; the list itself stays with whichever state
				// shares it.
				_buffer = null;
			}
		}
	}
}
