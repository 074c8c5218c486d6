/*
 * Adapts System.IO.File to the BaseFile contract and maps the CrossFileMode and CrossFileAccess
 * enums onto FileMode and FileAccess. Like the directory implementation, each override makes its
 * paths absolute through CrossIO.FileSystem and finishes its work synchronously before returning a
 * completed task.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PellaVia.Plugin.IO
{
    public static class CrossFileMode_Extension
    {
        public static FileMode ToFileMode(this CrossFileMode aCrossFileMode)
        {
            FileMode lFileMode;
            // Conversion goes by member name, not numeric value. A CrossFileMode member maps only
            // if FileMode has a member with the identical name; otherwise TryParse fails and the
            // default FileMode value is returned.
            Enum.TryParse<FileMode>(aCrossFileMode.ToString(), out lFileMode);
            return lFileMode;
        }
    }

    public static class CrossFileAccess_Extension
    {
        public static FileAccess ToFileAccess(this CrossFileAccess aCrossFileAccess)
        {
            FileAccess lFileAccess;
            Enum.TryParse<FileAccess>(aCrossFileAccess.ToString(), out lFileAccess);
            return lFileAccess;
        }
    }

    public class FileImpl : BaseFile
    {

        public override Task DeleteAsync(string aFilename, CancellationToken aCancelToken = default)
        {
            aFilename = CrossIO.FileSystem.ToAbsolutePath(aFilename);
            // File.Delete does not throw when the file is already absent.
            File.Delete(aFilename);
            return Task.FromResult<bool>(true);
        }

        public override Task<bool> ExistsAsync(string aFileName, CancellationToken aCancelToken = default)
        {
            aFileName = CrossIO.FileSystem.ToAbsolutePath(aFileName);
            return Task.FromResult(File.Exists(aFileName));
        }

        public override Task MoveAsync(string aSrcFileName, string aDestFileName, CancellationToken aCancelToken = default)
        {
            aSrcFileName = CrossIO.FileSystem.ToAbsolutePath(aSrcFileName);
            aDestFileName = CrossIO.FileSystem.ToAbsolutePath(aDestFileName);
            File.Move(aSrcFileName, aDestFileName);
            return Task.FromResult<bool>(true);
        }

        public override Task<Stream> OpenAsync(string filename, CrossFileMode crossFileMode, CrossFileAccess crossFileAccess, CancellationToken aCancelToken = default)
        {
            filename = CrossIO.FileSystem.ToAbsolutePath(filename);
            var aFileMode = crossFileMode.ToFileMode();
            var aFileaccess = crossFileAccess.ToFileAccess();
            // The caller owns the returned FileStream and must dispose it to release the file
            // handle.
            return Task.FromResult((Stream)File.Open(filename, aFileMode, aFileaccess));
        }
    }
}
