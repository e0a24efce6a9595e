/*
 * Returns a process's executable path from its main module, or null when MainModule is null.
 */
using System.Diagnostics;

namespace UnzipModel
{
    public static class ProcessHelper
    {
        /// <summary>
        /// 获取进程的可执行文件完整路径
        /// </summary>
        public static string GetExecutablePath(Process process)
        {
            return process.MainModule?.FileName;
        }
    }
}
