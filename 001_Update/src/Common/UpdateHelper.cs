/*
 * Helpers for the update flow: reading the update type from the command line, finding or stopping
 * the main program's processes, downloading the package with progress, extracting it, moving its
 * files into the main program directory, and formatting versions and sizes. Paths are resolved
 * against GetMainRunDir, the parent of the updater's own folder. Moves, deletes and kills by path
 * go through UnzipClient, while KillProgram and GetRunningPrograms act on processes directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Update.Log;
using Update.Model;
using Update.Unzip;
using UnzipModel;

namespace Update.Common
{
    internal static class UpdateHelper
    {
        /// <summary>
        /// 解析更新类型
        /// </summary>
        public static UpdateType GetUpdateType(this string[] args)
        {
            // Only a first argument equal to "ManualUpdate", compared case-sensitively, selects
            // manual mode. No arguments or any other value means Auto.
            if (args == null || args.Length < 1)
            {
                return UpdateType.Auto;
            }

            if (args[0] == "ManualUpdate")
            {
                return UpdateType.Manual;
            }
            else
            {
                return UpdateType.Auto;
            }
        }

        /// <summary>
        /// 杀死进程
        /// </summary>
        public static IEnumerable<string> KillProgram(string[] exeNames)
        {
            // The result is lazy: no process is killed until the sequence is enumerated, and it
            // yields the names whose kill failed.
            return HandelPrograms(exeNames,
                p =>
                {
                    try
                    {
                        // Waiting for exit means that by the time enumeration moves past a
                        // process, it has ended.
                        p.Kill();
                        p.WaitForExit();
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
        }

        /// <summary>
        /// 处理程序
        /// </summary>
        private static IEnumerable<string> HandelPrograms(string[] exeNames, Func<Process, bool> killFunc)
        {
            // Each name is resolved under the main program directory, and only executables that
            // exist are checked. Processes are matched first by name and then by full executable
            // path, ignoring case, so a program with the same name elsewhere is left alone.
            if (exeNames == null || !exeNames.Any())
            {
                yield break;
            }

            var mainDir = GetMainRunDir();
            foreach (var exeName in exeNames)
            {
                if (string.IsNullOrWhiteSpace(exeName))
                {
                    continue;
                }

                var exePath = Path.Combine(mainDir, exeName);
                exePath = Path.GetFullPath(exePath);
                if (!File.Exists(exePath))
                {
                    continue;
                }

                var ps = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath));
                if (ps.Any())
                {
                    foreach (var item in ps)
                    {
                        string path = null;
                        try
                        {
                            path = ProcessHelper.GetExecutablePath(item);
                        }
                        catch
                        {
                            // A process whose path cannot be read is skipped rather than ending
                            // the scan.
                            continue;
                        }

                        if (string.Compare(path, exePath, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            continue;
                        }

                        // With no function, the first matching process yields the name. With a
                        // function, the name is yielded once, on the first failed kill, and the
                        // inner loop stops there.
                        if (killFunc == null || !killFunc(item))
                        {
                            yield return exeName;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same path resolution as HandelPrograms, but each existing executable is stopped
        /// by UnzipClient, one after another. Names whose request fails are returned, so an empty
        /// list means every request succeeded or no executable existed.
        /// </summary>
        public static async Task<IList<string>> KillProgramFormUnzip(this UnzipClient unzipClient, string[] exeNames)
        {
            List<string> list = new List<string>();
            if (exeNames == null || !exeNames.Any())
            {
                return list;
            }

            var mainDir = GetMainRunDir();
            foreach (var exeName in exeNames)
            {
                if (string.IsNullOrWhiteSpace(exeName))
                {
                    continue;
                }

                var exePath = Path.Combine(mainDir, exeName);
                exePath = Path.GetFullPath(exePath);
                if (!File.Exists(exePath))
                {
                    continue;
                }

                var receiveInfo = await unzipClient.KillProgram(exePath);
                if (!receiveInfo.IsSuccess)
                {
                    list.Add(exeName);
                }
            }

            return list;
        }

        /// <summary>
        /// 获取正在运行的程序
        /// </summary>
        public static IEnumerable<string> GetRunningPrograms(string[] exeNames)
        {
            // Lazily yields each name that has at least one running process started from its file
            // under the main directory.
            return HandelPrograms(exeNames, null);
        }

        /// <summary>
        /// 下载更新包到本地
        /// </summary>
        public static async Task<(bool isSuccess, string errorMsg)> DownloadUpdateFile(string downloadUrl, string filePath,
            long? fileSize, Action<int> downloadProgress = null)
        {
            try
            {
                // The callback receives the bytes downloaded so far. A null fileSize counts as 0,
                // so every report is then 100.
                await WebRequestHelper.DownloadFileAsync(downloadUrl, filePath,
                    downloadSize =>
                    {
                        if (downloadProgress == null)
                        {
                            return;
                        }

                        int progress = GetProgressPercent(fileSize.GetValueOrDefault(), downloadSize);
                        downloadProgress(progress);
                    });
                return (true, null);
            }
            catch (Exception ex)
            {
                // A failure is returned as a message holding the url and the full exception text,
                // instead of being thrown.
                return (false, $"下载文件失败，url：{downloadUrl} errorMsg:{ex}");
            }
        }

        private static int GetProgressPercent(long totalSize, long curSize)
        {
            // Examples: total 200 and current 50 give 25; current at or past the total gives 100.
            // The check below only matters for a negative current size.
            if (curSize >= totalSize)
            {
                return 100;
            }

            if (totalSize <= 0)
            {
                return 100;
            }

            // Multiplying before dividing keeps integer precision: 1999 of 2000 gives 99, where
            // dividing first would give 0.
            return (int)(curSize * 100 / totalSize);
        }


        /// <summary>
        /// 解压下载的包
        /// </summary>
        public static async Task<(bool isSuccess, string errorMsg)> UnzipFile(this UnzipClient unzipClient,
            string filePath,
            Action<int, string> unzipProgress)
        {
            string unZipDir;
            try
            {
                if (!File.Exists(filePath))
                {
                    return (false, "解压时没有找到压缩文件");
                }

                // The package is extracted into a sibling folder named after it, so abc.zip goes
                // into abc. Any old folder of that name is removed first, because
                // ExtractToDirectory fails on files that already exist.
                unZipDir = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
                if (Directory.Exists(unZipDir))
                {
                    Directory.Delete(unZipDir, true);
                }

                //清除更新组件的tmp目录
                var receiveInfo = await DeleteUpdateSelfTempDir(unzipClient);
                if (!receiveInfo.IsSuccess)
                {
                    return (false, receiveInfo.ErrorMsg);
                }

                await System.Threading.Tasks.Task.Run(() =>
                {
                    ZipFile.ExtractToDirectory(filePath, unZipDir);
                });

                var runDir = GetMainRunDir();
                string[] filePaths = Directory.GetFiles(unZipDir, ".", SearchOption.AllDirectories);
                long cout = 0;
                // Each extracted path has its leading extraction folder replaced by the main
                // directory, so abc\bin\a.dll becomes bin\a.dll under the main directory. Escape
                // makes the folder's backslashes literal.
                var replaceRegexPattern = "^" + Regex.Escape(unZipDir);

                foreach (var file in filePaths)
                {
                    var copyFilePath = Regex.Replace(file, replaceRegexPattern, runDir);

                    // Stops at the first failed move and returns its message; files moved before
                    // it stay where they were moved.
                    var moveReceiveInfo = await unzipClient.MoveFile(file, copyFilePath);
                    if (!moveReceiveInfo.IsSuccess)
                    {
                        return (false, moveReceiveInfo.ErrorMsg);
                    }

                    // Progress counts files moved against the file total, so the 1st of 4 reports
                    // 25. The target path is passed along as well.
                    unzipProgress?.Invoke(GetProgressPercent(filePaths.Length, ++cout), copyFilePath);
                    await System.Threading.Tasks.Task.Delay(10);
                }

                return (true, null);
            }
            catch (Exception ex)
            {
                try
                {
                    // Deleting the package means ConfigService.GetDownloadFileInfo finds no file,
                    // so a later run downloads it again. A failure to delete is ignored.
                    File.Delete(filePath);
                }
                catch
                {
                }

                return (false, $"解压文件失败：{ex}");
            }
        }

        /// <summary>
        /// 清空自更新的临时文件夹
        /// </summary>
        private static async Task<UnZipReceiveInfo> DeleteUpdateSelfTempDir(UnzipClient unzipClient)
        {
            var tmpDir = GetUpdateSelfTempDir();
            if (!Directory.Exists(tmpDir))
            {
                return new UnZipReceiveInfo() { IsSuccess = true };
            }

            // The UpdateTemp folder under the main directory is deleted by UnzipClient. When the
            // folder is absent, success is reported without a call.
            return await unzipClient.DeleteDir(tmpDir);
        }

        /// <summary>
        /// 获取自更新组件的临时目录
        /// </summary>
        private static string GetUpdateSelfTempDir()
        {
            return Path.Combine(GetMainRunDir(), "UpdateTemp");
        }

        /// <summary>
        /// 获取是否是必须更新
        /// </summary>
        public static bool GetIsMustUpdate(this UpdateFileInfo info)
        {
            // 1 means forced; 2, null or any other value means optional.
            return info.IsMustUpdate == 1;
        }

        /// <summary>
        /// 获取升级程序的路径
        /// </summary>
        public static string GetUpdateDir()
        {
            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// 获取主程序路径
        /// </summary>
        public static string GetMainRunDir()
        {
            // The main program is taken to sit one level above the updater, so an updater in
            // App\Update gives App.
            return new DirectoryInfo(GetUpdateDir()).Parent.FullName;
        }

        /// <summary>
        ///  把10位版本编号变成 x.x.x 格式
        /// </summary>
        public static string GetVersionShow(string version)
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(version))
            {
                return result;
            }

            // The input is normalised to 10 characters: a longer value keeps its last 10, and a
            // shorter one is left-padded with zeros.
            if (version.Length > 10)
                result = version.Substring(version.Length - 10);
            else if (version.Length < 10)
                result = version.PadLeft(10, '0');
            else
                result = version;

            // The first part is two characters with one leading zero dropped, then one character,
            // then the rest: "203000001" pads to "0203000001" and shows "v2.0.3000001".
            string v1 = result.Substring(0, 2);
            if (v1[0] == '0')
            {
                v1 = v1.Substring(1);
            }

            string v2 = result.Substring(2, 1);
            string v3 = result.Substring(3);

            result = $"v{v1}.{v2}.{v3}";

            return result;
        }

        /// <summary>
        /// 根据文件大小获取字节字符串
        /// </summary>
        public static string GetByteSizeStr(long? fileSize)
        {
            string result = "";
            long size = fileSize.GetValueOrDefault();
            // Units step by 1024, with two decimals: 500 gives "500.00 Byte", 1536 gives "1.50K",
            // and null gives "0.00 Byte".
            if (size < 1024)
                result = size.ToString("F2") + " Byte";
            else if (size >= 1024 && size < 1024 * 1024)
                result = (size / 1024.0).ToString("F2") + "K";
            else if (size >= 1024 * 1024 && size < 1024 * 1024 * 1024)
                result = (size / 1024.0 / 1024.0).ToString("F2") + "M";
            else if (size >= 1024 * 1024 * 1024)
                result = (size / 1024.0 / 1024.0 / 1024.0).ToString("F2") + "G";
            return result;
        }

        /// <summary>
        /// 关闭程序
        /// </summary>
        public static void ShutDown()
        {
            Application.Current.Shutdown();
        }
    }
}
