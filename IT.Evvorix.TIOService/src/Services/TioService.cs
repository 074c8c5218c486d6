/*
 * Runs a credit-based serial link over the TIO BLE service. InitializeAsync subscribes to credit
 * and data notifications and grants the device a first batch of receive credits. Incoming credits
 * release permits on a semaphore, and SendDataAsync takes one permit before each chunk write, so
 * the device is never sent more chunks than it allowed. Each received chunk spends one granted
 * credit, is unframed when the device announced a chunk size, and is raised through
 * DataChunkReceived, followed by a credit top-up once the grant is used up.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

using IT.Evvorix.TIOService.Constants;
using Plugin.BLE.Abstractions;

using Nito.AsyncEx;


namespace IT.Evvorix.TIOService.Services
{
    public class TioService: ITioService
    {
        
        /// <summary>
        /// Static, so it is shared by every TioService instance, not just one device link.
        /// </summary>
        static AsyncLock _lockBleChannel = new AsyncLock();
        
        static byte MAX_REMOTE_CREDITS_COUNT = 64;
        static byte MIN_GRANTED_CREDITS_COUNT = 0;

        ICharacteristic _charCreditsRX;
        ICharacteristic _charDataRX;

        ICharacteristic _charCreditsTX;
        ICharacteristic _charDataTX;

        /// <summary>
        /// Credits the device has granted us to send; each data chunk waits for and spends one.
        /// </summary>
        SemaphoreSlim _creditsOwnedOnRemoteRx = new SemaphoreSlim(0);
        /// <summary>
        /// Credits we granted the device and it has not yet used; each received chunk decrements
        /// it, even below zero.
        /// </summary>
        int _creditsGrantedTx;
        /// <summary>
        /// Payload size announced in a credits notification; 0 means chunks are sent and received
        /// unframed.
        /// </summary>
        byte _remoteCharacteristicSize;


        public event EventHandler<ReceivedChunkEventArgs> DataChunkReceived;

        public Guid DeviceId { get; private set; }

        public TioService()
        {
        }
        public async Task InitializeAsync(IDevice device)
        {
            // Teardown nulls every characteristic, so the null checks below always fetch fresh
            // ones from this device.
            await DeInitializeAsync().ConfigureAwait(false);

            _remoteCharacteristicSize = 0;

            IService tioSvc = await device.GetServiceAsync(TioServiceUuid.TIO_SERVICE_UUID).ConfigureAwait(false);
            if (tioSvc == null)
                throw new Exception("TIO Service not found");

            if (tioSvc.Id != TioServiceUuid.TIO_SERVICE_UUID)
                throw new ArgumentException("This is not a TIO Service");

            DeviceId = device.Id;


            if (_charCreditsRX == null)
               _charCreditsRX = await tioSvc.GetCharacteristicAsync(TioServiceUuid.UART_TX_CREDITS_UUID).ConfigureAwait(false);
            // Sending depends on this subscription, since SendDataChunkAsync blocks until a permit
            // is released here.
            _charCreditsRX.ValueUpdated += OnCreditsReceived;
            _charCreditsRX.StartUpdates();

            await Task.Delay(1000).ConfigureAwait(false);

            if (_charDataRX == null)
                _charDataRX = await tioSvc.GetCharacteristicAsync(TioServiceUuid.UART_TX_DATA_UUID).ConfigureAwait(false);
            _charDataRX.WriteType = CharacteristicWriteType.WithResponse;
            _charDataRX.ValueUpdated += OnDataReceived;
            _charDataRX.StartUpdates();
            
            await Task.Delay(1000).ConfigureAwait(false);
            
            if (_charCreditsTX == null)
                _charCreditsTX = await tioSvc.GetCharacteristicAsync(TioServiceUuid.UART_RX_CREDITS_UUID).ConfigureAwait(false);

            // With no credits granted after teardown, this writes a first grant of 64.
            await SendCreditsIfNeededAsync().ConfigureAwait(false);
            
            await Task.Delay(1000).ConfigureAwait(false);

            if (_charDataTX == null)    
                _charDataTX = await tioSvc.GetCharacteristicAsync(TioServiceUuid.UART_RX_DATA_UUID).ConfigureAwait(false);
            _charDataTX.WriteType = CharacteristicWriteType.WithResponse;
        }

        public Task DeInitializeAsync()
        {
            if (_charCreditsRX != null)
            {
                _charCreditsRX.StopUpdates();
                _charCreditsRX.ValueUpdated -= OnCreditsReceived;                
                _charCreditsRX = null;
            }

            if (_charDataRX != null)
            { 
                _charDataRX.StopUpdates();
                _charDataRX.ValueUpdated -= OnDataReceived;
                _charDataRX = null;
            }            

            _remoteCharacteristicSize = 0;
            _creditsGrantedTx = 0;
            // A fresh semaphore with zero permits discards credits left from the previous device.
            _creditsOwnedOnRemoteRx = new SemaphoreSlim(0);

            _charCreditsTX = null;
            _charDataTX = null;

            DeviceId = Guid.Empty;

            return Task.FromResult(true);
        }

        #region RX callbacks
        /// <summary>
        /// Byte 0 is the number of new credits. A byte 1, read only when the value is exactly two
        /// bytes long, sets the framed chunk size. Example: [5, 20] adds five send permits and
        /// switches to 21-byte framed chunks.
        /// </summary>
        private async void OnCreditsReceived(object sender, CharacteristicUpdatedEventArgs e)
        {
            byte[] value = e.Characteristic.Value;
            if (value == null || value.Length == 0)
                return;

            byte credits = value[0];
            if (value.Length == 2)
                _remoteCharacteristicSize = value[1];

            if (credits > 0)
                _creditsOwnedOnRemoteRx.Release(credits);
        }

        /// <summary>
        /// Runs under the shared lock, so chunk handling and the credit top-up cannot interleave
        /// with an outgoing data write.
        /// </summary>
        private async void OnDataReceived(object sender, CharacteristicUpdatedEventArgs e)
        {
            using (await _lockBleChannel.LockAsync().ConfigureAwait(false))
            {
                _creditsGrantedTx--;

                byte[] data;
                // The length in byte 0 is clamped to the bytes present: [3, a, b, c, 0] yields
                // three bytes, [10, a, b] yields two, and a null or empty value yields an empty
                // array.
                if (_remoteCharacteristicSize > 0)
                {
                    byte[] value = e.Characteristic.Value;
                    int chunkSize = 0;
                    if (value != null && value.Length > 0)
                        chunkSize = Math.Min(value[0], value.Length - 1);
                    data = new byte[chunkSize];
                    if (chunkSize > 0)
                        Array.Copy(value, 1, data, 0, chunkSize);                  
                }
                else
                    data = e.Characteristic.Value;

                DataChunkReceived?.Invoke(this, new ReceivedChunkEventArgs(data));

                await SendCreditsIfNeededAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Credits are not added while the device still holds some. At 0 or below, the write brings
        /// the grant back to 64, for example 64 at 0 or 65 at -1. The count changes only after a
        /// successful write, so a failed write is retried after the next chunk.
        /// </summary>
        private async Task<bool> SendCreditsIfNeededAsync()
        {
            if (_charCreditsTX == null)
                return false;

            if (_creditsGrantedTx > MIN_GRANTED_CREDITS_COUNT)
                return true;

            int credits = MAX_REMOTE_CREDITS_COUNT - _creditsGrantedTx;
            var bytes = new[]{ (byte)credits };
            bool rv = await _charCreditsTX.WriteAsync(bytes).ConfigureAwait(false);
            if (rv)
                _creditsGrantedTx += (byte)credits;

            return rv;
        }
        private string DUMP_ARRAY(byte[] arr)
        {
            if (arr == null)
                return "";

            String dump = "";
            foreach (byte b in arr)
            {
                if (!String.IsNullOrEmpty(dump))
                    dump += ":";

                dump += String.Format("{0:X2}", b);
            }
            String str = "";
            foreach (byte b in arr)
            {
                char c = (char)b;
                if ((c >= '0' && c <= '9') ||
                    (c >= 'a' && c <= 'z') ||
                    (c >= 'A' && c <= 'Z'))
                    str += c;
                else
                    str += ".";
            }

            return dump + " str:" + str;
        }

        #endregion


        /// <summary>
        /// When not initialized, this returns false without taking a credit. The credit wait comes
        /// before the lock, so waiting never blocks incoming chunk handling.
        /// </summary>
        private async Task<bool> SendDataChunkAsync(byte[] chunk)
        {
            if (_charDataTX == null)
                return false;

            // With no credits left, waits until a credits notification releases one.
            await _creditsOwnedOnRemoteRx.WaitAsync().ConfigureAwait(false);

            bool rv = false;
            using (await _lockBleChannel.LockAsync().ConfigureAwait(false))
            {
                rv = await _charDataTX.WriteAsync(chunk).ConfigureAwait(false);
            }
            return rv;
        }

        /// <summary>
        /// Framing follows the chunk size known when the call starts. The first failed write throws
        /// after earlier chunks have already gone out.
        /// </summary>
        public async Task SendDataAsync(byte[] data)
        {
            foreach (byte[] chunk in new ByteChunksCollection(data, _remoteCharacteristicSize))
            {
                bool rv = await SendDataChunkAsync(chunk).ConfigureAwait(false);
                if (!rv)
                    throw new Exception("Error Sending Data");
            }
        }
    } 
}
