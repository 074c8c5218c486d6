/*
 * Contract for a TIO serial link over BLE: bind to a device, send bytes, and receive incoming
 * chunks through an event.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace IT.Evvorix.TIOService.Services
{
    public interface ITioService
    {
        event EventHandler<ReceivedChunkEventArgs> DataChunkReceived;
        Guid DeviceId { get; }

        Task InitializeAsync(IDevice aDevice);
        Task DeInitializeAsync();

        Task SendDataAsync(byte[] data);
    }
}
