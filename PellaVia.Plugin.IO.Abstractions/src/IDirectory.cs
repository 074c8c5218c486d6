/*
 * Contract for async directory operations on a storage backend: create, list, delete, move and
 * test existence, each taking an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PellaVia.Plugin.IO
{
    public interface IDirectory
    {
        Task CreateDirectoryAsync(string alldirtree, CancellationToken aCancelToken = default(CancellationToken));

        /// <summary>
        /// Listings return paths as a string array, and recursive defaults to false.
        /// </summary>
        Task<string[]> GetFileSystemEntriesAsync(string dir, bool recursive = false, CancellationToken aCancelToken = default(CancellationToken));

        Task<string[]> GetFilesAsync(string dir, bool recursive = false, CancellationToken aCancelToken = default(CancellationToken));

        Task<string[]> GetDirectoriesAsync(string dir, bool recursive = false, CancellationToken aCancelToken = default(CancellationToken));

        /// <summary>
        /// Unlike the listing methods, recursive defaults to true here, so a call that omits it
        /// passes true.
        /// </summary>
        Task DeleteAsync(string dirname, bool recursive = true, CancellationToken aCancelToken = default(CancellationToken));

        Task MoveAsync(string dirname, string newDirname, CancellationToken aCancelToken = default(CancellationToken));

        Task<bool> ExistsAsync(string dirname, CancellationToken aCancelToken = default(CancellationToken));
    }
}
