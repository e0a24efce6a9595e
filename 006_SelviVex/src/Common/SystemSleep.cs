/*
 * Wraps SetThreadExecutionState, passing ES_CONTINUOUS so the flags set stay in force until
 * changed.
 */
using System.Runtime.InteropServices;

namespace SelviVex.Common
{
    public static class SystemSleep
    {
        private const uint EsContinuous = 0x80000000;
        private const uint EsSystemRequired = 0x00000001;
        private const uint EsDisplayRequired = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// true：保持系统和显示器不休眠；false：恢复休眠
        /// </summary>
        public static void PreventForCurrentThread(bool prevent)
        {
            // True adds the system-required and display-required flags, and false sends
            // ES_CONTINUOUS alone, clearing them. The returned previous state is ignored.
            SetThreadExecutionState(prevent ? EsContinuous | EsSystemRequired | EsDisplayRequired : EsContinuous);
        }
    }
}
