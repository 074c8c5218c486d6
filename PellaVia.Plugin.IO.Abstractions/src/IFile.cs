/*
 * Contract for async file operations: a stream-opening primitive, delete, move and exists, plus
 * whole-file byte and text helpers. BaseFile implements the helpers and the two open shortcuts on
 * top of OpenAsync, so its subclasses supply only the four core operations.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PellaVia.Plugin.IO
{
    public interface IFile
    {
        /// <summary>
        /// Mode and access are the CrossFileMode and CrossFileAccess enums, not the System.IO
        /// types.
        /// </summary>
        Task<Stream> OpenAsync(string filename, CrossFileMode fileMode, CrossFileAccess fileAccess, CancellationToken aCancelToken = default(CancellationToken));
        
        Task<Stream> OpenReadAsync(string filename, CancellationToken aCancelToken = default(CancellationToken));
        
        Task<Stream> OpenWriteAsync(string filename, CancellationToken aCancelToken = default(CancellationToken));

        Task DeleteAsync(string aFilename, CancellationToken aCancelToken = default(CancellationToken));

        Task MoveAsync(string aSrcFileName, string aDestFileName, CancellationToken aCancelToken = default(CancellationToken));

        Task<bool> ExistsAsync(string aFileName, CancellationToken aCancelToken = default(CancellationToken));

        /// <summary>
        /// The whole-file methods read or write the entire content in one call.
        /// </summary>
        Task<byte[]> ReadAllBytesAsync(string filename, CancellationToken aCancelToken = default(CancellationToken));

        Task WriteAllBytesAsync(string filename, byte[] data, CancellationToken aCancelToken = default(CancellationToken));

        Task<string> ReadAllTextAsync(string filename, CancellationToken aCancelToken = default(CancellationToken));

        Task WriteAllTextAsync(string filename, string aText, CancellationToken aCancelToken = default(CancellationToken));
    }
}
