using System;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using Plugin.BLE.Abstractions.Contracts;

/// <summary>
/// Argument of a set of history measures.
/// </summary>
public class MeasuresHistoryArgs : EventArgs
{
    /// <summary>
    /// True when this batch is the final one of a history download, so a listener can close its
    /// file.
    /// </summary>
    public readonly bool IsLast;
    /// <summary>
    /// The Id of the device.
    /// </summary>
    public readonly Guid DeviceId;

    /// <summary>
    /// The measure history.
    /// </summary>
    public readonly IList<Measure> History;

    /// <summary>
    /// Initializes a new instance of the <see cref="MeasuresHistoryArgs"/> class.
    /// </summary>
    /// <param name="deviceId">The Id device.</param>
    /// <param name="history">The historical data.</param>
    public MeasuresHistoryArgs(Guid deviceId, IList<Measure> history, bool isLast)
    {
        // Fields are readonly, so handlers cannot swap the device or batch after the event fires.
        DeviceId = deviceId;
        IsLast = isLast;
        History = history;
    }
}
