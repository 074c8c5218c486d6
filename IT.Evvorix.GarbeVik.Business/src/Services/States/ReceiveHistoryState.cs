using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Business.Helpers;
using System.Reactive.Linq;
using Nito.AsyncEx;
using IT.Evvorix.GarbeVik.Business.Mappers;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	/// <summary>
	/// Reads MessagePack measurement records after a history reply, writes them to the history
	/// file, and returns to idle on an empty record.
	/// </summary>
	public class ReceiveHistoryState : AbstractState
	{
		static readonly TimeSpan _DISCONNECT_TIMEOUT = TimeSpan.FromSeconds(30);

		private IDisposable _timer;
		private string _deviceSerial;
		private IHistoryStorageService _historyStorage;

		private bool _receivedLast;
		private int _totBytesConsumed;

		public ReceiveHistoryState(List<byte> data, string deviceSerial) : base(data)
		{
			// The storage service is resolved from the MvvmCross container when the state is
			// built.
			_historyStorage = MvvmCross.Platform.Mvx.Resolve<IHistoryStorageService>();
			_deviceSerial = deviceSerial;
		}

		private void StartTimeoutTimer(IContext ctx)
		{
			if (_timer != null)
				return;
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

		public override void Enter(IContext ctx)
		{
			_receivedLast = false;
			_totBytesConsumed = 0;

			// Blocks the caller until the file is created; a failure switches to the error state.
			AsyncContext.Run(async () =>
			{
				if (!_historyStorage.IsHistoryFileOpen)
				{
					bool createOk = await _historyStorage.CreateNewHistoryFileAsync(_deviceSerial).ConfigureAwait(false);
					if(!createOk)
					{
						Payload = new RawDataPayload(_buffer.ToArray());
						ctx.ChangeState(new ProtocolErrorState(Payload as RawDataPayload, _buffer));
					}
				}

			});

			// Bytes already buffered (an empty history's end marker can come with the reply) are
			// parsed only once the file is open, so they are not lost and no file is left open.
			if (_historyStorage.IsHistoryFileOpen)
				base.Enter(ctx);
		}

		public override void Exit(IContext ctx)
		{
			base.Exit(ctx);
			StopTimeoutTimer();

			// Closed with false here, so a download that did not finish is not marked complete;
			// after the last record SaveHistoryData has already completed it.
			AsyncContext.Run(async () =>
			{
				if (_historyStorage.IsHistoryFileOpen)
				{
					await _historyStorage.CompleteHistoryFileAsync(false);
				}
			});

		}

		private void SaveHistoryData(IList<Measure> measures, bool isLast)
		{

			AsyncContext.Run(async () =>
			{
				await _historyStorage.AppendHistoryDataAsync(measures);
				if(isLast)
				{
					await _historyStorage.CompleteHistoryFileAsync(true);
				}

			});
		}

		private string DUMP_ARRAY(byte[] arr)
		{
			if (arr == null)
			{
				return "";
			}
			string s = "";
			foreach (var b in arr)
			{
				if (!String.IsNullOrEmpty(s))
				{
					s += ":";
				}
				s += String.Format("{0:X2}", b);
			}
			return s;
		}

		private void TryCompleteMsgPack(IContext ctx)
		{
			// Once the end marker has been seen, further bytes are ignored.
			if (_receivedLast)
				return;

			var measures = new List<Measure>();


			var collection = new MsgPackCollection(_buffer.ToArray());
			
			var enumerator = collection.GetEnumerator() as MsgPackCollectionEnumerator;

			// Counted afresh for each pass, since the bytes of the last pass are already removed.
			_totBytesConsumed = 0;
			while (enumerator.MoveNext() && !_receivedLast)
			{
				// An empty record marks the end of the history.
				if (enumerator.Current.Count == 0)
				{
					_receivedLast = true;
				}
				else
				{
					// manual deserializer
					Measure measure = MeasuresMapper.CreateEntity(enumerator.Current);

					measures.Add(measure);
				}
				// Cumulative bytes consumed so far, not a per-record count.
				_totBytesConsumed = enumerator.ConsumedBytes;
			}
			enumerator.Dispose();
			// Nothing is removed or reported until at least one whole record has been decoded.
			if (_totBytesConsumed <= 0 && !_receivedLast)
			{
				return;
			}
			if (_totBytesConsumed > 0)
			{
				// legge i byte che quindi setiamo off
				_buffer.RemoveRange(0, _totBytesConsumed);
			}


			Payload = new HistoryPayload(_deviceSerial, measures, _receivedLast);
			// Saved before being reported, and blocking, so listeners see data already written.
			SaveHistoryData(measures, _receivedLast);
			ctx.OnReceivedHistoryPayload(Payload as HistoryPayload);

			if (_receivedLast)
			{
				// Bytes after the end marker stay in the shared buffer for the idle state.
				ctx.ChangeState(new IdleState(_buffer));
			}
		}


		private void TryCompleteJson(IContext ctx)
		{
			if (_receivedLast)
				return;
			string strJson = GetWholeBufferAsString();

			var readChunksLen = 0;

			var jsonCollection = new JsonCollection(strJson);
			var enumerator = jsonCollection.GetEnumerator();
			var measures = new List<Measure>();
			while (enumerator.MoveNext() && !_receivedLast)
			{
				var currJsonStr = enumerator.Current;

				// manual deserializer
				Measure measure = MeasuresMapper.CreateEntity(currJsonStr);
				
				measures.Add(measure);
				// String length is the byte count, since the buffer is decoded one character per byte.
				readChunksLen += currJsonStr.Length;
			}

			if (readChunksLen <= 0 && !_receivedLast)
			{
				return;
			}
			if (readChunksLen > 0)
			{
				// legge i byte che quindi setiamo off
				_buffer.RemoveRange(0, readChunksLen);
			}



			Payload = new HistoryPayload(_deviceSerial, measures, _receivedLast);
			SaveHistoryData(measures, _receivedLast);
			ctx.OnReceivedHistoryPayload(Payload as HistoryPayload);

			if(_receivedLast)
			{
				ctx.ChangeState(new IdleState(_buffer));
			}
		}

		public override void TryCompletePayload(IContext ctx)
		{
			// The 30 s timeout counts from the last bytes received, so a device that stops sending
			// before the end marker ends in the error state; Exit stops the timer.
			StopTimeoutTimer();
			StartTimeoutTimer(ctx);
			TryCompleteMsgPack(ctx);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				StopTimeoutTimer();
			}
		}

	}
}
