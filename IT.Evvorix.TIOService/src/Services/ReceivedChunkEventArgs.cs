/*
 * Carries one received chunk's payload to DataChunkReceived subscribers; the constructor stores
 * the given array as is.
 */
using System;

namespace IT.Evvorix.TIOService.Services
{
    public class ReceivedChunkEventArgs: EventArgs
    {
        public byte[] Bytes
        {
            get;
            private set;
        }

        public ReceivedChunkEventArgs(byte[] bytes)
        {
            Bytes = bytes;
        }
    }
}
