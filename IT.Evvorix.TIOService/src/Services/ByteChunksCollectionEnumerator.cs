/*
 * Splits a byte array into the chunks written to the TIO data characteristic, one per MoveNext.
 * With no remote size it yields raw slices of at most 20 bytes. With a remote size, each chunk is
 * a buffer of that size plus one, whose first byte holds the payload length. The read position
 * advances by the payload length, and Reset returns it to the start.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace IT.Evvorix.TIOService.Services
{
    public class ByteChunksCollectionEnumerator: IEnumerator<byte[]>
    {
        private const int _CHUNKSIZE = 20;
        byte[] _data;
        byte[] _current;
        int _index;
        byte _remoteCharacteristicSize;

        public ByteChunksCollectionEnumerator(byte[] data, byte remoteCharacteristicSize = 0)
        {
            _data = data;
            _remoteCharacteristicSize = remoteCharacteristicSize;
            _current = null;
            _index = 0;
        }

        #region IEnumerator implementation
        int BytesLeft
        {
            get
            {
                if (_data == null)
                    return 0;
                
                return _data.Length - _index;
            }
        }
        public byte[] Current
        {
            get
            {
                return _current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        /// <summary>
        /// After Dispose the data reference is gone, so MoveNext returns false from then on.
        /// </summary>
        public void Dispose()
        {
            _current = null;
            _data = null;
        }

        /// <summary>
        /// Example: 50 bytes with remote size 20 yield three 21-byte buffers with headers 20, 20
        /// and 10, the last zero-padded after its 10 payload bytes; with size 0 the same data
        /// yields slices of 20, 20 and 10 bytes.
        /// </summary>
        public bool MoveNext()
        {
            if (_data == null)
                return false;

            int bytesLeft = BytesLeft;
            if (BytesLeft <= 0)
            {
                _current = null;
                return false;
            }

            byte writeCount = _CHUNKSIZE;

            if (_remoteCharacteristicSize > 0)
                writeCount = _remoteCharacteristicSize;
            
            // The final chunk shrinks to what is left; bytesLeft is at least 1 here.
            if (writeCount > bytesLeft)
                writeCount = (byte)bytesLeft;
            

            _current = null;
            if (_remoteCharacteristicSize > 0)
            {
                _current = new byte[_remoteCharacteristicSize + 1];
                _current[0] = writeCount;
                Array.Copy(_data, _index, _current, 1, writeCount);
                
            }
            else{                
                _current = new byte[writeCount];
                if (_index + writeCount <= _data.Length)
                    Array.Copy(_data, _index, _current, 0, writeCount);
                else
                    throw new ArgumentOutOfRangeException();
            }


            // Advancing by payload length, not buffer length, keeps the header and padding out of
            // the position count.
            _index += writeCount;
            return true;
        }

        public void Reset()
        {
            _current = null;
            _index = 0;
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
    }
}
