using System.Threading.Tasks;
using Update.Model;

namespace Update.Service.IService
{
    public interface IConfigService
    {
        /// <summary>
        /// 获取更新配置
        /// </summary>
        UpdateConfigInfo Get();

        /// <summary>
        /// 通过解压程序修改版本号
        /// </summary>
        Task<(bool isSuccess, string errorMsg)> ChangeVersion(string newVersion);

        /// <summary>
        /// 获取已下载的文件信息
        /// </summary>
        DownloadFileInfo GetDownloadFileInfo(UpdateFileInfo info);

        /// <summary>
        /// 保存下载的文件信息
        /// </summary>
        void SaveDownloadFileInfo(DownloadFileInfo info);

        /// <summary>
        /// 创建下载的文件信息
        /// </summary>
        DownloadFileInfo CreateDownloadFileInfo(UpdateFileInfo info);

        /// <summary>
        /// 清空下载目录
        /// </summary>
        void ClearDownloadDir();

        /// <summary>
        /// 获取配置目录
        /// </summary>
        string GetConfigDir();
    }
}
