/*
 * File open modes numbered like System.IO.FileMode, from CreateNew (1) to Append (6).
 */
namespace PellaVia.Plugin.IO
{
    public enum CrossFileMode
    {
        CreateNew = 1,
        Create = 2,
        Open = 3,
        OpenOrCreate = 4,
        Truncate = 5,
        Append = 6,
    }
}
