/*
 * Holds a type byte and a value and serializes them as type, length and value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IT.Evvorix.GarbeVik.Business.Helpers
{
    public class TLVPacket
    {
        public Byte Type { get; private set; }
        public Int64 Length { get; private set; }
        public Byte[] Value { get; private set; }

        /// <summary>
        /// Type takes 2 bytes and length 8, both in machine byte order from BitConverter. So type 1
        /// with a 3-byte value gives 2 + 8 + 3 = 13 bytes.
        /// </summary>
        public Byte[] GetRawPacket()
        {
            Byte[] tmpType = BitConverter.GetBytes((Int16)this.Type);
            Byte[] tmpLength = BitConverter.GetBytes(this.Length);
            List<Byte> tmpList = new List<byte>();

            tmpList.AddRange(tmpType);
            tmpList.AddRange(tmpLength);
            tmpList.AddRange(this.Value);

            return tmpList.ToArray();
        }

        public TLVPacket(Byte type, Byte[] data)
        {
            this.Type = type;
            this.Value = data;
            this.Length = this.Value.Length;
        }
    }
}
