/*
 * Registers the running executable under the current user's Run key, so it starts at logon.
 */
using System;
using Microsoft.Win32;
using SelviVex.Log;

namespace SelviVex.Common
{
    public static class AutoStartHelper
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "SelviVex";

        /// <summary>
        /// 写入当前用户的开机启动项，带 -autorun 参数启动时不显示主窗口
        /// </summary>
        public static void SetAutoStart()
        {
            try
            {
                // CreateSubKey opens the key if it already exists, and the quotes keep a path that
                // contains spaces in one piece.
                using var key = Registry.CurrentUser.CreateSubKey(RunKey);
                key.SetValue(ValueName, $"\"{Environment.ProcessPath}\" -autorun");
            }
            catch (Exception ex)
            {
                // Failures are logged and not thrown.
                LogHelper.Error("设置开机启动失败", ex);
            }
        }
    }
}
