// Stand-in for the Portable.Text.Encoding package: its encodings hand on to System.Text's.
namespace Portable.Text
{
    public class Encoding
    {
        public static readonly System.Text.Encoding ASCII = System.Text.Encoding.ASCII;
        public static readonly System.Text.Encoding UTF8 = System.Text.Encoding.UTF8;
    }

    public class UTF8Encoding : Encoding
    {
    }
}
