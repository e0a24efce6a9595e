/*
 * Reads and updates UpdateConfig.ini next to the updater executable, and builds the server URLs
 * for the version check and the package download. GetConfigInfo fills only ShowVersion,
 * ProductCode and Release; the address fields the URL builders use are set by ConfigService.Get. A
 * new version is written through UnzipClient rather than by this process.
 */
using System.IO;
using System.Threading.Tasks;
using Update.Model;
using Update.Unzip;
using UnzipModel;

namespace Update.Common
{
    internal static class UpdateConfigHelper
    {
        private const string SectionStr = "PreUpdateInfo";
        private const string ShowVersionStr = "ProductVersion";
        private const string ProdectCodeStr = "ProductCode";
        private const string ReleaseStr = "Release";

        private static string _configPath;

        static UpdateConfigHelper()
        {
            _configPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UpdateConfig.ini");
        }

        public static UpdateConfigInfo GetConfigInfo()
        {
            var configInfo = new UpdateConfigInfo();

            IniHelper iniHelper = new IniHelper(_configPath);
            configInfo.ShowVersion = iniHelper.IniReadValue(SectionStr, ShowVersionStr);
            configInfo.ProductCode = iniHelper.IniReadValue(SectionStr, ProdectCodeStr);
            // A missing or unparsable value leaves release false.
            bool.TryParse(iniHelper.IniReadValue(SectionStr, ReleaseStr), out var release);
            configInfo.Release = release;
            return configInfo;
        }

        public static string GetUpdateInfoUrl(this UpdateConfigInfo updateConfigInfo)
        {
            // Values are inserted without URL encoding, and Release prints as "True" or "False".
            return $"{updateConfigInfo.CenterAddress}/center/openservices/productversion/findProVersionCode?productCode={updateConfigInfo.ProductCode}&proVersionCode={updateConfigInfo.ShowVersion}&release={updateConfigInfo.Release}";
        }

        public static string GetDownloadFileUrl(this UpdateConfigInfo configInfo, string fileId)
        {
            // An id starting with "http" in any case, which includes "https", is taken as a full
            // URL. fileId must not be null.
            if (fileId.StartsWith("http", System.StringComparison.OrdinalIgnoreCase))
            {
                return fileId;
            }

            return $"{configInfo.DownloadAddress}/center/file/download.htm?fastDFSId={fileId}";
        }

        public static async Task<(bool isSuccess, string errorMsg)> ChangeVersion(this UnzipClient unzipClient,
            string version)
        {
            // Writes the new version into the ProductVersion key of the same PreUpdateInfo section
            // that GetConfigInfo reads.
            var receiveInfo = await unzipClient.ChangeVersionInfo(new ChangeVersionInfo()
            {
                ConfigPath = _configPath,
                Section = SectionStr,
                Key = ShowVersionStr,
                Value = version
            });
            return (receiveInfo.IsSuccess, receiveInfo.ErrorMsg);
        }
    }
}
