/*
 * Copies whole streams to and from byte arrays and strings, in sync and async pairs that behave
 * alike. Byte reads buffer the source into a MemoryStream and return its contents as a new array;
 * text methods wrap the stream in a StreamReader or StreamWriter with their default encoding. Null
 * data and null or empty text return without touching the stream.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PellaVia.Plugin.IO
{
    public static class StreamHelper
    {
        public static byte[] ReadAllBytes(Stream in_stream)
        {
            byte[] returnValue = null;

            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Copies from the source's current position to its end; bytes before that
                    // position are not included.
                    in_stream.CopyTo(ms);
                }
                returnValue = ms.ToArray();
            }
            return returnValue;
        }

        public static async Task<byte[]> ReadAllBytesAsync(Stream in_stream, CancellationToken aCancelToken = default(CancellationToken))
        {
            byte[] returnValue = null;

            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    await in_stream.CopyToAsync(ms).ConfigureAwait(false);
                }
                // ToArray still works after the writer's disposal has closed the MemoryStream.
                returnValue = ms.ToArray();
            }
            return returnValue;
        }

        public static void WriteAllBytes(Stream stream, byte[] data)
        {
            if (data == null)
            {
                return;
            }
            stream.Write(data, 0, data.Length);
        }

        public static Task WriteAllBytesAsync(Stream stream, byte[] data, CancellationToken aCancelToken = default(CancellationToken))
        {
            if (data == null)
            {
                // Returns an already completed task, so the caller's await finishes at once with
                // nothing written.
                return Task.FromResult(true);
            }
            return stream.WriteAsync(data, 0, data.Length, aCancelToken);
        }

        public static string ReadAllText(Stream stream)
        {
            // Disposing the reader also disposes the stream passed in, so that stream cannot be
            // used after this call.
            using (var sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }

        public static async Task<string> ReadAllTextAsync(Stream stream, CancellationToken aCancelToken = default(CancellationToken))
        {
            using (var sr = new StreamReader(stream))
            {
                return await sr.ReadToEndAsync().ConfigureAwait(false);
            }
        }

        public static void WriteAllText(Stream stream, string aText)
        {
            if (string.IsNullOrEmpty(aText))
                return;

            using (var sw = new StreamWriter(stream))
            {
                sw.Write(aText);
            }
        }

        public static async Task WriteAllTextAsync(Stream stream, string aText, CancellationToken aCancelToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(aText))
                return;

            // Disposing the writer flushes the text and disposes the underlying stream as well.
            using (var sw = new StreamWriter(stream))
            {
                await sw.WriteAsync(aText).ConfigureAwait(false);
            }
        }
    }
}
