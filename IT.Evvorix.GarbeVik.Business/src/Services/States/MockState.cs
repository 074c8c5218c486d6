/*
 * Answers actions without any device traffic: starting realtime or asking for history each raise,
 * synchronously, one realtime payload with a single random measure, while stopping realtime and
 * generic commands complete at once. It never changes state, and since TryCompletePayload does
 * nothing, chunks from IncomingChunk are appended to the shared buffer and left there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services.Payloads;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Helpers;
using IT.Evvorix.GarbeVik.Business.Constants;

namespace IT.Evvorix.GarbeVik.Business.Services.States
{
	public class MockState : AbstractState
	{
		private Random _rnd = new Random();
		public MockState(List<byte> data) : base(data)
		{
			
		}

		public override void Enter(IContext ctx)
		{
			base.Enter(ctx);	
		}

		public override void Exit(IContext ctx)
		{
			base.Exit(ctx);
		}

		public override async Task StopRealtimeActionAsync(IContext ctx)
		{
			return;
		}

		public override async Task StartRealtimeActionAsync(IContext ctx)
		{
			List<Measure> measures = new List<Measure>();
			// NextDouble gives a value in [0, 1), so the measure lies between 0 and just under 1,
			// stamped with the current UTC time.
			Measure m = new Measure(SensorsId.MisuraIngressoPr1, DateTime.UtcNow, (float)_rnd.NextDouble());
			measures.Add(m);

			RealtimeDataPayload response = new RealtimeDataPayload("DEV_ID", FridgeTypeEnum.Unknown, measures);
			ctx.OnReceivedRealTimePayload(response);
		}

		/// <summary>
		/// Goes through the same realtime path as StartRealtimeActionAsync, so callers get no
		/// HistoryPayload from this state.
		/// </summary>
		public override async Task GetHistoryActionAsync(IContext ctx, Guid aDeviceId)
		{
			List<Measure> measures = new List<Measure>();
			Measure m = new Measure(SensorsId.MisuraIngressoPr1, DateTime.UtcNow, (float)_rnd.NextDouble());
			measures.Add(m);

			RealtimeDataPayload response = new RealtimeDataPayload("DEV_ID", FridgeTypeEnum.Unknown, measures);
			ctx.OnReceivedRealTimePayload(response);

		}

		public override async Task GenericCommandWithoutResponseActionAsync(IContext ctx, FluidCommand cmd)
		{
			return;
		}

		public override void TryCompletePayload(IContext ctx)
		{
			return;
		}
	}
}
