/*
 * Assembles the updater's settings and tracks a downloaded package between runs. Get merges
 * UpdateConfig.ini values with App.config settings, and ChangeVersion goes through the shared
 * UnzipClient. The cache lives under the roaming application data folder in a subfolder named by
 * cacheName, where downloadFile.ini records the last package and a Download subfolder holds the
 * zips. Records made by CreateDownloadFileInfo and written by SaveDownloadFileInfo are what
 * GetDownloadFileInfo later checks for reuse.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Update.Common;
using Update.Log;
using Update.Model;
using Update.Service.IService;
using Update.Unzip;
using UnzipModel;

namespace Update.Service
{
    public class ConfigService : IConfigService
    {
        private readonly UnzipClient _unzipClient;
        private const string _section = "Config";
        private const string _versionKey = "Version";
        private const string _filePathKey = "FilePath";
        private const string _fileIdKey = "FileId";

        public ConfigService(UnzipClient unzipClient)
        {
            _unzipClient = unzipClient;
        }

        public UpdateConfigInfo Get()
        {
            var configInfo = UpdateConfigHelper.GetConfigInfo();
            configInfo.CenterAddress = ConfigurationManager.AppSettings["centerAddress"];
            configInfo.DownloadAddress = ConfigurationManager.AppSettings["downloadAddress"];
            // Lists are comma-separated with no trimming, so "a.exe, b.exe" gives "a.exe" and "
            // b.exe".
            configInfo.ClosePrograms = GetArray("closePrograms");
            configInfo.StartPrograms = GetArray("startupPrograms");
            configInfo.TordenexWebsite = ConfigurationManager.AppSettings["tordenexWebsite"];
            configInfo.ErrorLogUploadAddress = ConfigurationManager.AppSettings["errorLogUplaodAddress"];

            return configInfo;
        }

        public Task<(bool isSuccess, string errorMsg)> ChangeVersion(string newVersion)
        {
            return _unzipClient.ChangeVersion(newVersion);
        }

        #region

        private string[] GetArray(string name)
        {
            var str = ConfigurationManager.AppSettings[name];
            if (!string.IsNullOrWhiteSpace(str))
            {
                return str.Split(',');
            }
            // An empty or missing setting gives an empty array, never null.
            return new string[0];
        }

        private string GetConfigPath()
        {
            return Path.Combine(GetConfigDir(), "downloadFile.ini");
        }

        #endregion

        #region 获取下载文件配置信息

        /// <summary>
        /// Reuse needs three things, checked in order: the cached version equals
        /// NewesProVersionCode, the cached file id equals AttachmentId, and the recorded file still
        /// exists. Any miss returns IsDownload false.
        /// </summary>
        public DownloadFileInfo GetDownloadFileInfo(UpdateFileInfo info)
        {
            string configPath = GetConfigPath();
            DownloadFileInfo downloadFile = new DownloadFileInfo() { IsDownload = false };
            if (!File.Exists(configPath))
            {
                return downloadFile;
            }

            IniHelper iniHelper = new IniHelper(configPath);
            string version = iniHelper.IniReadValue(_section, _versionKey);
            if (version != info.NewesProVersionCode)
            {
                return downloadFile;
            }

            string fileId = iniHelper.IniReadValue(_section, _fileIdKey);
            if (fileId != info.AttachmentId)
            {
                return downloadFile;
            }

            string filePath = iniHelper.IniReadValue(_section, _filePathKey);
            if (!File.Exists(filePath))
            {
                return downloadFile;
            }

            // FileId is not copied into the returned record.
            downloadFile.IsDownload = true;
            downloadFile.FilePath = filePath;
            downloadFile.Version = version;
            return downloadFile;
        }

        public void SaveDownloadFileInfo(DownloadFileInfo info)
        {
            string configPath = GetConfigPath();
            // The three keys are overwritten together, so only the last saved package is
            // remembered.
            IniHelper iniHelper = new IniHelper(configPath);
            iniHelper.IniWriteValue(_section, _versionKey, info.Version);
            iniHelper.IniWriteValue(_section, _fileIdKey, info.FileId);
            iniHelper.IniWriteValue(_section, _filePathKey, info.FilePath);
        }

        public DownloadFileInfo CreateDownloadFileInfo(UpdateFileInfo info)
        {
            var downloadFileInfo = new DownloadFileInfo();
            downloadFileInfo.Version = info.NewesProVersionCode;
            downloadFileInfo.FileId = info.AttachmentId;
            string fileName;
            do
            {
                // Produces 32 hex digits with no dashes, retrying until no zip of that name exists
                // in the Download folder. That folder is not created here.
                fileName = Guid.NewGuid().ToString("N");
            } while (File.Exists(Path.Combine(GetDownloadDir(), $"{fileName}.zip")));

            downloadFileInfo.FilePath = Path.Combine(GetDownloadDir(), $"{fileName}.zip");
            return downloadFileInfo;
        }

        public void ClearDownloadDir()
        {
            try
            {
                // Deletes only the Download folder. downloadFile.ini sits in its parent and stays,
                // but its recorded file is then missing, so GetDownloadFileInfo reports nothing to
                // reuse. Errors are logged, not thrown.
                var downloadDir = GetDownloadDir();
                if (Directory.Exists(downloadDir))
                {
                    Directory.Delete(downloadDir, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("清空下载目录失败", ex);
            }
        }

        private string GetDownloadDir()
        {
            return Path.Combine(GetConfigDir(), "Download");
        }

        public string GetConfigDir()
        {
            var cacheName = ConfigurationManager.AppSettings["cacheName"];
            // cacheName must be set. It separates the data of installs with different names, and
            // the same setting also names the single-run mutex.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleTia", cacheName, "Update");

        }

        #endregion
    }
}
