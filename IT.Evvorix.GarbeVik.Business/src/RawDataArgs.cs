using System;

/// <summary>
/// Argument of raw byte data.
/// </summary>
public class RawDataArgs: EventArgs
{
    /// <summary>
    /// The device id.
    /// </summary>
    public readonly Guid DeviceId;

    /// <summary>
    /// The received payload.
    /// </summary>
    public readonly byte[] Data;

    /// <summary>
    /// Initializes a new instance of the <see cref="RawDataArgs"/> class.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    /// <param name="data">The data.</param>
    public RawDataArgs (Guid deviceId, byte[] data)
	{
        // The payload array is stored as passed, so later changes by the caller show through to
        // handlers.
        DeviceId = deviceId;
		Data = data;
	}

	
}
