/*
 * Implements IDirectory over System.IO.Directory. Each method first passes its path arguments
 * through CrossIO.FileSystem.ToAbsolutePath, then calls the matching synchronous Directory method
 * and wraps the result in an already-completed task. Because the work runs before the task is
 * returned, System.IO exceptions are thrown by the call itself rather than when the task is
 * awaited.
 */
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace PellaVia.Plugin.IO
{
    public class DirectoryImpl : IDirectory
    {
        public Task CreateDirectoryAsync(string alldirtree, CancellationToken aCancelToken = default(CancellationToken))
        {
            alldirtree = CrossIO.FileSystem.ToAbsolutePath(alldirtree);
            // Creates every missing directory along the path, and does nothing if the directory
            // already exists.
            Directory.CreateDirectory(alldirtree);
            return Task.FromResult<bool>(true);
        }

        public Task DeleteAsync(string dirname, bool recursive = true, CancellationToken aCancelToken = default(CancellationToken))
        {            
            dirname = CrossIO.FileSystem.ToAbsolutePath(dirname);
            // recursive defaults to true, so a non-empty directory is removed with all its
            // contents unless the caller passes false.
            Directory.Delete(dirname, recursive);
            return Task.FromResult<bool>(true);
        }

        public Task<bool> ExistsAsync(string dirname, CancellationToken aCancelToken = default(CancellationToken))
        {            
            dirname = CrossIO.FileSystem.ToAbsolutePath(dirname);
            return Task.FromResult<bool>(Directory.Exists(dirname));
        }

        public Task MoveAsync(string dirname, string newDirname, CancellationToken aCancelToken = default(CancellationToken))
        {
            dirname = CrossIO.FileSystem.ToAbsolutePath(dirname);
            newDirname = CrossIO.FileSystem.ToAbsolutePath(newDirname);
            // Both paths are made absolute before the move, so a relative source and a relative
            // destination resolve against the same base.
            Directory.Move(dirname, newDirname);
            return Task.FromResult<bool>(true);
        }


        public Task<string[]> GetDirectoriesAsync(string dir, bool recursive = false, CancellationToken aCancelToken = default(CancellationToken))
        {
            dir = CrossIO.FileSystem.ToAbsolutePath(dir);
            // The "*" pattern matches every name. With recursive true, listing root also returns
            // nested paths such as root\a\b, not only root\a.
            SearchOption recflag = (recursive == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            return Task.FromResult<string[]>(Directory.GetDirectories(dir, "*", recflag));
        }

        public Task<string[]> GetFilesAsync(string dir, bool recursive = false, CancellationToken aCancelToken = default(CancellationToken))
        {
            dir = CrossIO.FileSystem.ToAbsolutePath(dir);
            SearchOption recflag = (recursive == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            return Task.FromResult<string[]>(Directory.GetFiles(dir, "*", recflag));
        }

        public Task<string[]> GetFileSystemEntriesAsync(string dir, bool recursive = false, CancellationToken aCancelToken = default(CancellationToken))
        {

            dir = CrossIO.FileSystem.ToAbsolutePath(dir);
            SearchOption recflag = (recursive == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            return Task.FromResult<string[]>(Directory.GetFileSystemEntries(dir, "*", recflag));
        }
    }

}
