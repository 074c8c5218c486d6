using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.PlatOne.Entities;

/// <summary>
/// Argument of a snapshot of realtime measures.
/// </summary>
public class MeasuresRealtimeArgs : EventArgs
{
    /// <summary>
    /// The Id of the device.
    /// </summary>
    public readonly Guid DeviceId;

    /// <summary>
    /// The realtime snapshot.
    /// </summary>
    public readonly IList<Measure> Snapshot;

    /// <summary>
    /// Initializes a new instance of the <see cref="MeasuresRealtimeArgs"/> class.
    /// </summary>
    /// <param name="deviceId">The Id device.</param>
    /// <param name="snapshot">The realtime data.</param>
    public MeasuresRealtimeArgs(Guid deviceId, IList<Measure> snapshot)
    {
        // The snapshot list is kept by reference; FluidService passes the payload's own list here.
        DeviceId = deviceId;
        Snapshot = snapshot;
    }
}
