/*
 * Decodes the realtime stream after a successful start reply. Each chunk added by IncomingChunk
 * calls TryCompletePayload, which turns each MessagePack record the enumerator yields from the
 * shared buffer into a measure, drops the bytes read and raises one RealtimeDataPayload with the
 * serial and type from the start reply. StopRealtimeActionAsync hands the buffer to
 * WaitStopRealtimeResponseState before sending stop, so the stop reply is parsed as a line, not as
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Business.Helpers;
using IT.Evvorix.GarbeVik.Business.Mappers;
using System.Reactive.Linq;
using Nito.AsyncEx;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Enums;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	public class ReceiveRealTimeState : AbstractState
	{
		private readonly string _deviceSerial;
		private readonly FridgeTypeEnum _type;

		private MsgPack.Serialization.MessagePackSerializer _msgPackDeserializer = MsgPack.Serialization.SerializationContext.Default.GetSerializer<Dictionary<string, object>>();

		public ReceiveRealTimeState(List<byte> data, string deviceSerial, FridgeTypeEnum type) : base(data)
		{
			_deviceSerial = deviceSerial;
			_type = type;
		}

		public override async Task StopRealtimeActionAsync(IContext ctx)
		{
			ctx.ChangeState(new WaitStopRealtimeResponseState(_buffer));
			// Subscribing after ChangeState means the task skips the switch to the wait state and
			// completes on the next change, which the stop reply or the wait state's timeout
			// triggers.
			var changedStateTask = Nito.AsyncEx.AsyncFactory<StateArgs>.FromEvent(
										ctx, "StateChanged");
			await ctx.SendStopRealtimeUpdatesAsync().ConfigureAwait(false);

			await changedStateTask;

		}
		public override void TryCompletePayload(IContext ctx)
		{
			TryCompleteMsgPack(ctx);
		}

		private void TryCompleteMsgPack(IContext ctx)
		{
			var measures = new List<Measure>();

			var collection = new MsgPackCollection(_buffer.ToArray());
			
			var enumerator = collection.GetEnumerator() as MsgPackCollectionEnumerator;
			int readChunksLen = 0;
			while (enumerator.MoveNext())
			{
				// manual deserializer
				Measure measure = MeasuresMapper.CreateEntity(enumerator.Current);
				measures.Add(measure);
				// Assigned, not summed, so the enumerator's count after the last record read is
				// the number of leading bytes dropped; bytes past it stay for the next chunk.
				readChunksLen = enumerator.ConsumedBytes;
			}
			enumerator.Dispose();
			// No record read: nothing is raised and the buffer is kept whole.
			if (readChunksLen <= 0)
			{
				return;
			}
			// legge i byte che quindi setiamo off
			_buffer.RemoveRange(0, readChunksLen);


			Payload = new RealtimeDataPayload(_deviceSerial, _type, measures);
			ctx.OnReceivedRealTimePayload(Payload as RealtimeDataPayload);
		}

		/// <summary>
		/// Reads JSON measures from the buffer decoded one character per byte, so the summed string
		/// lengths give the bytes to drop.
		/// </summary>
		private void TryCompleteJson(IContext ctx)
		{
			string strJson = GetWholeBufferAsString();
			var jsonCollection = new JsonCollection(strJson);
			var enumerator = jsonCollection.GetEnumerator();
			var measures = new List<Measure>();
			int readChunksLen = 0;
			while (enumerator.MoveNext())
			{
				var currJsonStr = enumerator.Current;

				// manual deserializer
				Measure measure = MeasuresMapper.CreateEntity(currJsonStr);

				measures.Add(measure);
				readChunksLen += currJsonStr.Length;
			}

			if (readChunksLen <= 0)
			{
				return;
			}
			// legge i byte che quindi setiamo off
			_buffer.RemoveRange(0, readChunksLen);


			Payload = new RealtimeDataPayload(_deviceSerial, _type, measures);
			ctx.OnReceivedRealTimePayload(Payload as RealtimeDataPayload);
		}

		public override Task GenericCommandWithoutResponseActionAsync(IContext ctx, FluidCommand cmd)
		{
			return ctx.SendGenericCommandWithoutResponseAsync(cmd);			
		}
	}
}
