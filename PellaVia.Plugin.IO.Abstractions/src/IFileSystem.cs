namespace PellaVia.Plugin.IO
{
  /// <summary>
  /// Resolves relative paths against a per-platform storage root.
  /// </summary>
  public interface IFileSystem
  {
    /// <summary>
    /// The local storage path that will be the base for all relative paths
    /// </summary>
    string LocalStoragePath { get; }

    /// <summary>
    /// Transforms a relative path to an absolute path as defined by the LocalStoragePathConvention
    /// </summary>
    /// <param name="aPath">The path to combine with system path</param>
    /// <returns>The absolute path</returns>
    string ToAbsolutePath(string aPath);
  }
}
