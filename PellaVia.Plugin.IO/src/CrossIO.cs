/*
 * Exposes process-wide Directory, File and FileSystem services, each created once on first access
 * through a Lazy wrapper and returned as its interface. DirectoryImpl and FileImpl resolve their
 * paths through CrossIO.FileSystem, so using either of them also creates the FileSystemImpl
 * instance.
 */
using System;

namespace PellaVia.Plugin.IO
{
    /// <summary>
    /// Cross platform IO implemenations
    /// </summary>
    public class CrossIO
    {
        /// <summary>
        /// PublicationOnly lets several threads run the factory at once on first access. The first
        /// instance to finish is stored and handed to every caller, and the others are discarded. A
        /// factory exception is not cached, so the next access tries again.
        /// </summary>
        static Lazy<IDirectory> _singletonDir = new Lazy<IDirectory>(() => CreateInstanceDir(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        static IDirectory CreateInstanceDir()
        {
            return new DirectoryImpl();
        }

        /// <summary>
        /// Gets the cross platform Directory API
        /// </summary>
        public static IDirectory Directory
        {
            // After the first read, every read returns the same stored instance, so callers share
            // one object instead of each keeping their own.
            get
            {
                var ret = _singletonDir.Value;
                if (ret == null)
                {
                    throw new NotImplementedException("CrossIO functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
                }
                return ret;
            }
        }

        /// <summary>
        /// Follows the same lazy, first-published-wins pattern as the directory singleton, but
        /// produces a FileImpl.
        /// </summary>
        static Lazy<IFile> _singletonFile = new Lazy<IFile>(() => CreateInstanceFile(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        static IFile CreateInstanceFile()
        {
            return new FileImpl();
        }

        /// <summary>
        /// Gets the cross platform File API
        /// </summary>
        public static IFile File
        {
            get
            {
                var ret = _singletonFile.Value;
                if (ret == null)
                {
                    throw new NotImplementedException("CrossIO functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
                }
                return ret;
            }
        }

        /// <summary>
        /// Backs FileSystem, which the directory and file implementations call to resolve paths.
        /// </summary>
        static Lazy<IFileSystem> _singletonFileSystem = new Lazy<IFileSystem>(() => CreateInstanceFileSystem(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        static IFileSystem CreateInstanceFileSystem()
        {
            return new FileSystemImpl();
        }

        /// <summary>
        /// Gets the cross platform FileSystem API
        /// </summary>
        public static IFileSystem FileSystem
        {
            get
            {
                var ret = _singletonFileSystem.Value;
                if (ret == null)
                {
                    throw new NotImplementedException("CrossIO functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
                }
                return ret;
            }
        }
    }
}
