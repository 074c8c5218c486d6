using System;
using System.Diagnostics;
using MvvmCross.Platform.Platform;

namespace IT.Evvorix.GarbeVik.GUI
{
    /// <summary>
    /// The trace that Setup gives MvvmCross: every line goes to the debug output as tag:level:message.
    /// </summary>
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            Debug.WriteLine($"{tag}:{level}:{message()}");
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            Debug.WriteLine($"{tag}:{level}:{message}");
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            try
            {
                Debug.WriteLine($"{tag}:{level}:{string.Format(message, args)}");
            }
            catch (FormatException)
            {
                // A message whose placeholders do not fit its arguments is written as it is.
                Trace(level, tag, message);
            }
        }
    }
}
