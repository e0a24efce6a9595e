/*
 * Starts the external updater program, moves staged update files into place and formats the
 * product version for display. StartCheck resolves the updater path from the settings and hands it
 * to StartUpdateProgram, which first stops any updater still running from an earlier call.
 * StartSelfUpdate copies the UpdateTemp tree over the Update folder. GetVersionStr reads the
 * version from the Update folder's config file and reshapes it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using SelviVex.Log;
using SelviVex.Model;

namespace SelviVex.Common
{
    public class UpdateHelper
    {
        private readonly AppSettingInfo _appSettingInfo;

        /// <summary>
        /// Static, so the updater started through any instance is the one stopped before the next
        /// start.
        /// </summary>
        private static System.Diagnostics.Process _lastProcess = null;
        public UpdateHelper(AppSettingInfo appSettingInfo)
        {
            _appSettingInfo = appSettingInfo;
        }

        public bool StartCheck(bool isAuto)
        {
            string updateFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _appSettingInfo.UpdateName);
            if (!File.Exists(updateFile))
            {
                LogHelper.Info("没有找到更新程序，检测更新失败,检测位置：\r\n" + updateFile);
                return false;
            }
            return StartUpdateProgram(updateFile, isAuto);
        }

        private bool StartUpdateProgram(string updateExePath, bool isAuto)
        {
            try
            {
                // True only when a previous process exists and has not exited. If killing it
                // fails, the error is logged and the new start still goes ahead.
                if (_lastProcess?.HasExited == false)
                {
                    _lastProcess.Kill();
                    _lastProcess.WaitForExit();
                    _lastProcess = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("启动更新程序时杀死上一个更新程序失败", ex);
            }
            try
            {
                // A manual check passes the ManualUpdate argument, while an automatic one starts
                // the updater without arguments.
                if (isAuto)
                    _lastProcess = System.Diagnostics.Process.Start(updateExePath);
                else
                    _lastProcess = System.Diagnostics.Process.Start(updateExePath,"ManualUpdate");

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("启动更新程序失败", ex);
                return false;
            }
        }

        public void StartSelfUpdate()
        {
            string tempFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp");
            if (!Directory.Exists(tempFolder))
            {
                return;
            }
            string destDirName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");

            // Anchored at the start, so only the leading temp folder path is replaced. For
            // example, Base\UpdateTemp\sub\a.dll becomes Base\Update\sub\a.dll.
            string replaceRegexPattern = "^" + Regex.Escape(tempFolder);
            string[] files = Directory.GetFiles(tempFolder, ".", SearchOption.AllDirectories);
            bool isSuccess = true;
            foreach (string file in files)
            {
                string newFilePath = Regex.Replace(file, replaceRegexPattern, destDirName);
                string newFileDir = Path.GetDirectoryName(newFilePath);
                // Creates the matching subfolder under Update, and does nothing if it already
                // exists.
                Directory.CreateDirectory(newFileDir);
                try
                {
                    File.Copy(file, newFilePath, true);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    isSuccess = false;
                }
            }

            // The temp folder is kept if any copy failed, so the next call copies all of its files
            // again.
            if (!isSuccess)
                return ;

            try
            {
                Directory.Delete(tempFolder,true);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// 获取版本号
        /// </summary>
        /// <returns></returns>
        public static string GetVersionStr()
        {
            var updateConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update", "UpdateConfig.ini");
            // Returns null when the config file is missing, unlike the empty string returned for
            // an empty version.
            if (!File.Exists(updateConfigPath))
            {
                LogHelper.Info("更新配置文件不存在，获取版本号失败");
                return null;
            }

            var version = AlreRa.IniHelper.ReadValue(updateConfigPath, "PreUpdateInfo", "ProductVersion");
            return GetShowVersion(version);
        }

        /// <summary>
        /// 转换成显示的格式
        /// </summary>
        /// <param name="version">10位长度的版本字符串</param>
        /// <returns></returns>
        private static string GetShowVersion(string version)
        {
            string shoeVersion = string.Empty;
            try
            {
                // A null or empty version yields an empty string.
                if (string.IsNullOrEmpty(version))
                {
                    version = string.Empty;
                }
                else
                {
                    //保留最后10个字符
                    if (version.Length > 10)
                    {
                        version = version.Substring(version.Length - 10);
                    }
                    //长度不足补0
                    else if (version.Length < 10)
                    {
                        version = version.PadLeft(10, '0');
                    }

                    // Splits the 10 characters as 2, 1 and 7 and drops one leading zero from the
                    // first part. For example, 1234567 pads to 0001234567 and shows as
                    // V0.0.1234567, while 0123456789 shows as V1.2.3456789.
                    var v1 = version.Substring(0, 2);
                    if (v1.StartsWith("0"))
                    {
                        v1 = v1.Substring(1);
                    }
                    var v2 = version.Substring(2, 1);
                    var v3 = version.Substring(3);
                    shoeVersion = $"V{v1}.{v2}.{v3}";
                }
            }
            catch (Exception)
            {
                shoeVersion = version;
            }

            return shoeVersion;
        }
    }
}
