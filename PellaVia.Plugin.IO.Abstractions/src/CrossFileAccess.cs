/*
 * Flags for read and write access; ReadWrite combines both bits (value 3).
 */
using System;

namespace PellaVia.Plugin.IO
{
    [Flags]
    public enum CrossFileAccess
    {
        Read = 1 << 0,
        Write = 1 << 1,
        ReadWrite = Read | Write,
    }
}
