/*
 * Runs Windows' shutdown command with /s /t 0 (power off, no delay) in a hidden process and
 * returns without waiting for it.
 */
using System.Diagnostics;

namespace SelviVex.Common
{
    public static class ShutDownHelper
    {
        /// <summary>
        /// 立即关闭计算机
        /// </summary>
        public static void ShutDownComputer()
        {
            Process.Start(new ProcessStartInfo("shutdown", "/s /t 0")
            {
                CreateNoWindow = true,
                UseShellExecute = false,
            });
        }
    }
}
