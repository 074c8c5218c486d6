/*
 * Pull-based version of the chunking in ByteChunksCollectionEnumerator: Set loads data and
 * rewinds. Each GetNextChunk returns the next raw slice of up to 20 bytes, or a framed buffer of
 * RemoteCharacteristicSize plus one bytes with the payload length in byte 0.
 */
using System;


namespace IT.Evvorix.TIOService.Services
{
    public class TransmitData: ITransmitData
    {
        byte[] _data;
        int _index;

        public byte RemoteCharacteristicSize
        {
            get;
            set;
        }

        public TransmitData()
        {
        }


        public int BytesLeft
        {
            get
            {
                if (_data == null)
                    return 0;
                
                return _data.Length - _index;
            }
        }

        public bool HasDataToSend
        {
            get
            {
                return BytesLeft > 0;
            }
        }

        public void Set(byte[] data)
        {
            _data = data;
            _index = 0;
        }

        public byte[] GetNextChunk()
        {
            if (_data == null)
                return null;

            int bytesLeft = BytesLeft;
            byte[] returnValue = null;
            // Once everything has been returned, the buffer is cleared, so HasDataToSend stays
            // false and later calls return null at the first check.
            if (BytesLeft <= 0)
            {
                Set(null);
                return null;
            }

            byte writeCount = 20;

            if(RemoteCharacteristicSize > 0)
                writeCount = RemoteCharacteristicSize;
            
            if (writeCount > bytesLeft)
                writeCount = (byte)bytesLeft;
            

            returnValue = null;
            // Framed buffers keep their full size, and bytes after the payload stay zero: with 5
            // bytes left and size 20, the buffer gets header 5, five payload bytes and 15 zero
            // bytes.
            if (RemoteCharacteristicSize > 0)
            {
                returnValue = new byte[RemoteCharacteristicSize + 1];
                returnValue[0] = writeCount;
                Array.Copy(_data, _index, returnValue, 1, writeCount);
                
            }
            else{                
                returnValue = new byte[writeCount];
                if (_index + writeCount <= _data.Length)
                    Array.Copy(_data, _index, returnValue, 0, writeCount);
                else
                    throw new ArgumentOutOfRangeException();
            }


            _index += writeCount;
            return returnValue;
        }


    }
}
