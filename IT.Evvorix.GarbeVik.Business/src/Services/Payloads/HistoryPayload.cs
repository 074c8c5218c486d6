/*
 * Carries one batch of history measures for a device serial; ReceiveHistoryState builds one per
 * parse pass, with IsLastPayload set once the end marker is read.
 */
using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.PlatOne.Entities;

namespace IT.Evvorix.GarbeVik.Business.Services.Payloads
{
	public class HistoryPayload : IPayload
	{
		public readonly string DeviceSerial;
		public readonly IList<PlatOne.Entities.Measure> History;
		public readonly Boolean IsLastPayload;

		public HistoryPayload(string deviceSerial, IList<Measure> history, Boolean lastPayload = false)
		{
			DeviceSerial = deviceSerial;
			History = history;
			IsLastPayload = lastPayload;
		}
	}
}
