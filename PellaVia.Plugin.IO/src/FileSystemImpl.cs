/*
 * Supplies the current user's personal folder, read from the environment on each access, as the
 * local storage path.
 */
using System;

namespace PellaVia.Plugin.IO
{
    public class FileSystemImpl : BaseFileSystem
    {
        public override string LocalStoragePath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }
    }
}
