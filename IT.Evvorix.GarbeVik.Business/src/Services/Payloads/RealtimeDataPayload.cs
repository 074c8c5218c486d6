/*
 * Carries one pass of decoded realtime measures with the serial and type parsed from the start
 * reply; ReceiveRealTimeState raises one through OnReceivedRealTimePayload.
 */
using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Business.Enums;

namespace IT.Evvorix.GarbeVik.Business.Services.Payloads
{
	public class RealtimeDataPayload : IPayload
	{
		public readonly FridgeTypeEnum Type;
		public readonly string DeviceSerial;
		public readonly IList<Measure> Snapshot;

		public RealtimeDataPayload(string deviceSerial, FridgeTypeEnum type, IList<Measure> snapshot)
		{
			Type = type;
			DeviceSerial = deviceSerial;
			Snapshot = snapshot;
		}
	}
}
