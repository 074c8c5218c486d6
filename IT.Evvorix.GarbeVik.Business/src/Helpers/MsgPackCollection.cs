/*
 * Reads a byte array as a run of MessagePack maps with string keys, decoding one map per MoveNext
 * from a MemoryStream over the array. When decoding fails and more than 50 bytes remain, the
 * enumerator searches for the next map that starts with the key i, skips the stream to it and
 * tries again. This way damaged stretches are dropped instead of ending the run. ConsumedBytes
 * reports how far the stream has been read.
 */
using MsgPack.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace IT.Evvorix.GarbeVik.Business.Helpers
{
    public class MsgPackCollection : IEnumerable<Dictionary<string, object>>
    {
        private byte[] _data;

        public MsgPackCollection(byte[] data)
        {
            _data = data;
        }

        public IEnumerator<Dictionary<string, object>> GetEnumerator()
        {
            return new MsgPackCollectionEnumerator(_data);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MsgPackCollectionEnumerator(_data);
        }
    }

    public class MsgPackCollectionEnumerator : IEnumerator<Dictionary<string, object>>
    {
        private byte[] _data;
        private Stream _stream;
        /// <summary>
        /// Last decoded map; null before the first MoveNext and after a failed or final one.
        /// </summary>
        private Dictionary<string, object> _current;

        #region private methods

        /// <summary>
        /// Returns how many bytes lie from startPos up to the next marker 0x83 0xA1 'i' (a
        /// three-entry map whose first key is "i"), or -1 when none is found. After a mismatch the
        /// byte is tested again as a marker start.
        /// </summary>
        private int TotBytesToSkip(int startPos)
        {
            // Example: with startPos 10 and the marker at 14 to 16, the search ends at pos 16,
            // giving 16 - 10 + 1 - 3 = 4 bytes before the marker.
            int totLen = _data.Length;
            byte[] toFind = new byte[] { 0x83, 0xA1, (byte)'i' };
            int progFind = 0;
            for (int pos = startPos; pos < totLen; pos++)
            {
                if (_data[pos] == toFind[progFind])
                {
                    progFind++;
                    if (progFind >= toFind.Length)
                    {
                        int skip = pos - startPos + 1 - toFind.Length;
                        return skip;
                    }
                }
                else
                {
                    progFind = _data[pos] == toFind[0] ? 1 : 0;
                }
            }
            return -1;
        }

        #endregion

        /// <summary>
        /// One serializer per enumerator, taken from the default MsgPack context.
        /// </summary>
        MessagePackSerializer<Dictionary<string, object>> _deserializer =
            MsgPack.Serialization.SerializationContext.Default.GetSerializer<Dictionary<string, object>>();

        public MsgPackCollectionEnumerator(byte[] data)
        {
            _data = data;
            _current = null;
            _stream = new MemoryStream(_data);
        }

        public Dictionary<string, object> Current
        {
            get
            {
                return _current;
            }
        }

        object IEnumerator.Current { get { return Current; } }

        public void Dispose()
        {
            _stream.Dispose();
            _stream = null;
            _data = null;
            _current = null;
        }

        /// <summary>
        /// Returns -1 after Dispose, which makes MoveNext return false.
        /// </summary>
        private long BytesLeft
        {
            get
            {
                if (_stream == null)
                {
                    return -1;
                }
                return _stream.Length - _stream.Position;
            }
        }

        public bool MoveNext()
        {
            if (this.BytesLeft <= 0)
            {
                return false;
            }

            try
            {
                _current = _deserializer.Unpack(_stream);
            }
            catch (Exception)
            {
                //ignored
                if (this.BytesLeft > 50)
                {
                    //trovo la posizione di inizio del prossimo pacchetto
                    int totNextMsgSkip = TotBytesToSkip((int)_stream.Position + 1);
                    // The search starts one byte past the failing position. If no marker is found
                    // in the rest of the data, the enumeration ends.
                    if (totNextMsgSkip < 0)
                    {
                        _current = null;
                        return false;
                    }

                    //leggo il resto e scarto
                    totNextMsgSkip += 1;
                    // The extra byte covers the one between the current position and the search
                    // start, so the read lands exactly on the marker. For example, at position 100
                    // with the marker at 105, the search returns 4 and 5 bytes are read.
                    byte[] buff = new byte[totNextMsgSkip];
                    _stream.Read(buff, 0, buff.Length);

                    // Each resynchronisation retries through a recursive call.
                    return MoveNext();
                }

                // With 50 bytes or fewer left after a failure, the enumeration ends.
                _current = null;

            }

            return _current != null;
        }

        /// <summary>
        /// Rewinds to the first byte so decoding starts again from the beginning.
        /// </summary>
        public void Reset()
        {
            _current = null;
            _stream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Stream position, that is, how many bytes have been read or skipped so far; -1 after
        /// Dispose.
        /// </summary>
        public int ConsumedBytes
        {
            get
            {
                if (_stream == null)
                {
                    return -1;
                }
                return (int)_stream.Position;
            }
        }
        #region private methods
        private String DUMP_ARRAY(byte[] arr)
        {
            if (arr == null)
            {
                return "";
            }
            String strOut = "";
            foreach (byte bVal in arr)
            {
                if (strOut.Length > 0)
                {
                    strOut += ":";
                }
                strOut += String.Format("{0:X2}", bVal);
            }
            strOut += " str:";
            foreach (byte bVal in arr)
            {
                char display = (char)bVal;
                if (((display >= '0') && (display <= '9')) || ((display >= 'a') && (display <= 'z')) || ((display >= 'A') && (display <= 'Z')))
                {
                    strOut += display.ToString();
                }
                else
                {
                    strOut += ".";
                }
            }

            return strOut;
        }
        #endregion

    }
}
