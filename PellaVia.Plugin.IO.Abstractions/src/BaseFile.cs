/*
 * Supplies the shared file operations for concrete file classes: subclasses implement open,
 * delete, move and exists, and every other method here is built on OpenAsync. The read and write
 * helpers open a stream through it, pass the stream to StreamHelper for the copy or text
 * conversion, and dispose it when done. Each await uses ConfigureAwait(false), so continuations do
 * not resume on the caller's context.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PellaVia.Plugin.IO
{
    /// <summary>
    /// Concrete IO operations must extend this base class
    /// </summary>
    public abstract class BaseFile : IFile
    {
        /// <summary>
        /// Core primitive that every helper below calls; implementations decide what each mode and
        /// access value means for their storage.
        /// </summary>
        public abstract Task<Stream> OpenAsync(string filename, CrossFileMode fileMode, CrossFileAccess fileAccess, CancellationToken aCancelToken = default(CancellationToken));

        public abstract Task DeleteAsync(string aFilename, CancellationToken aCancelToken = default(CancellationToken));

        public abstract Task MoveAsync(string aSrcFileName, string aDestFileName, CancellationToken aCancelToken = default(CancellationToken));

        public abstract Task<bool> ExistsAsync(string aFileName, CancellationToken aCancelToken = default(CancellationToken));

        public Task<Stream> OpenReadAsync(string filename, CancellationToken aCancelToken = default(CancellationToken))
        {
            return OpenAsync(filename, CrossFileMode.Open, CrossFileAccess.Read, aCancelToken);
        }

        /// <summary>
        /// Uses OpenOrCreate, while the WriteAll methods pass Create mode to OpenAsync.
        /// </summary>
        public Task<Stream> OpenWriteAsync(string filename, CancellationToken aCancelToken = default(CancellationToken))
        {
            return OpenAsync(filename, CrossFileMode.OpenOrCreate, CrossFileAccess.Write, aCancelToken);
        }

        public async Task<byte[]> ReadAllBytesAsync(string filename, CancellationToken aCancelToken = default(CancellationToken))
        {
            byte[] returnValue = null;
            // The stream is disposed once the copy ends, even when the copy throws.
            using (Stream strm = await OpenAsync(filename, CrossFileMode.Open, CrossFileAccess.Read, aCancelToken).ConfigureAwait(false))
            {
                returnValue = await StreamHelper.ReadAllBytesAsync(strm).ConfigureAwait(false);
            }
            return returnValue;
        }

        public async Task WriteAllBytesAsync(string filename, byte[] data, CancellationToken aCancelToken = default(CancellationToken))
        {
            // The file is opened in Create mode even when data is null; StreamHelper then writes
            // nothing.
            using (Stream strm = await OpenAsync(filename, CrossFileMode.Create, CrossFileAccess.Write, aCancelToken).ConfigureAwait(false))
            {
                await StreamHelper.WriteAllBytesAsync(strm, data, aCancelToken).ConfigureAwait(false);
            }
        }

        public async Task<string> ReadAllTextAsync(string filename, CancellationToken aCancelToken = default(CancellationToken))
        {
            using (Stream strm = await OpenAsync(filename, CrossFileMode.Open, CrossFileAccess.Read, aCancelToken).ConfigureAwait(false))
            {
                // StreamHelper's reader also disposes this stream before the using block does.
                return await StreamHelper.ReadAllTextAsync(strm, aCancelToken).ConfigureAwait(false);
            }
        }

        public async Task WriteAllTextAsync(string filename, string aText, CancellationToken aCancelToken = default(CancellationToken))
        {
            // Null or empty text still opens the file in Create mode but writes no characters.
            using (Stream strm = await OpenAsync(filename, CrossFileMode.Create, CrossFileAccess.Write, aCancelToken).ConfigureAwait(false))
            {
                await StreamHelper.WriteAllTextAsync(strm, aText, aCancelToken).ConfigureAwait(false);
            }
        }
    }
}
