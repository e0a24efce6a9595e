using System.Diagnostics;

namespace AlreRa
{
    /// <summary>
    /// The library's own output: debug messages and trace lines, for whatever listener the host
    /// program attaches.
    /// </summary>
    internal static class LogHelper
    {
        public static void DebugMessage(string message)
        {
            Debug.WriteLine(message);
        }

        public static void Log(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
