/*
 * Wraps a byte array as a reusable sequence of outgoing chunks; each enumeration starts a new
 * ByteChunksCollectionEnumerator at the beginning, so the data can be iterated more than once.
 */
using System.Collections;
using System.Collections.Generic;


namespace IT.Evvorix.TIOService.Services
{
    public class ByteChunksCollection: IEnumerable<byte[]>
    {
        byte[] _data;
        byte _remoteCharacteristicSize;

        /// <summary>
        /// A size of 0 selects plain 20-byte chunks; anything larger selects framed chunks.
        /// </summary>
        public ByteChunksCollection(byte[] data, byte remoteCharacteristicSize = 0)
        {
            _data = data;
            _remoteCharacteristicSize = remoteCharacteristicSize;
        }
        #region IEnumerable implementation
        public IEnumerator<byte[]> GetEnumerator()
        {
            return new ByteChunksCollectionEnumerator(_data, _remoteCharacteristicSize);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ByteChunksCollectionEnumerator(_data, _remoteCharacteristicSize);
        }
        #endregion
    }
}
