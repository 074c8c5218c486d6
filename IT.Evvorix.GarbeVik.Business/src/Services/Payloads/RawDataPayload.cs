/*
 * Holds raw bytes from the device link, used for unknown or failed replies; the string constructor
 * encodes UTF-8, and ToString decodes UTF-8, returning an empty string for null or empty data.
 */
using System;
using IT.Evvorix.GarbeVik.Business.Services;
using System.Text;

namespace IT.Evvorix.GarbeVik.Business.Services.Payloads
{
    public class RawDataPayload : IPayload
    {
        public readonly byte[] Data;
        
        public RawDataPayload(String s) : this(System.Text.Encoding.UTF8.GetBytes(s))
        {
        }

        public RawDataPayload(Byte[] data)
        {
            Data = data;
        }

        public override string ToString()
        {
            if (Data == null || Data.Length == 0)
            {
                return String.Empty;
            }
            return System.Text.Encoding.UTF8.GetString(Data, 0, Data.Length);
        }
    }
}
