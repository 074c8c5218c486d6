using System.IO;

namespace PellaVia.Plugin.IO
{
    /// <summary>
    /// Concrete IO Systems must at the minimum override the <c>LocalStoragePath</c> field and provide a system local storage path.
    /// This is likely done in the native implementation of <c>BaseFileSystem</c>
    /// </summary>
    public abstract class BaseFileSystem : IFileSystem
    {
        public abstract string LocalStoragePath { get; }

        /// <summary>
        /// Transforms a relative path to an absolute path as defined by the LocalStoragePathConvention
        /// </summary>
        /// <param name="aPath">The path to combine with system path</param>
        /// <returns>The absolute path</returns>
        public string ToAbsolutePath(string aPath)
        {
            // Rooted paths are returned unchanged, so callers can bypass the storage root by
            // passing an absolute path.
            if (Path.IsPathRooted(aPath))
                return aPath;

            // Example: a root of "data" and a path of "a.txt" combine to "data/a.txt", with the
            // platform's separator.
            return Path.Combine(LocalStoragePath, aPath);
        }

    }
}
