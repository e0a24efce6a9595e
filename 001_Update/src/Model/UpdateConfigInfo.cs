namespace Update.Model
{
    /// <summary>
    /// ShowVersion, ProductCode and Release come from UpdateConfig.ini; the other properties are
    /// filled only by ConfigService.Get from app settings, where the program lists are empty rather
    /// than null when unset.
    /// </summary>
    public class UpdateConfigInfo
    {
        /// <summary>
        /// 显示的版本号
        /// </summary>
        public string ShowVersion
        {
            get; set;
        }

        /// <summary>
        /// 产品代号
        /// </summary>
        public string ProductCode
        {
            get; set;
        }

        /// <summary>
        /// 发行版本true，测试版本false
        /// </summary>
        public bool Release
        {
            get; set;
        }

        /// <summary>
        /// 中心管理地址
        /// </summary>
        public string CenterAddress
        {
            get; set;
        }

        /// <summary>
        /// 文件下载地址
        /// </summary>
        public string DownloadAddress
        {
            get; set;
        }

        /// <summary>
        /// 需要关闭的程序列表
        /// </summary>
        public string[] ClosePrograms
        {
            get; set;
        }

        /// <summary>
        /// 需要起动的程序列表
        /// </summary>
        public string[] StartPrograms
        {
            get; set;
        }

        /// <summary>
        /// 网站地址
        /// </summary>
        public string TordenexWebsite
        {
            get; set;
        }

        /// <summary>
        /// 错误日志上传地址
        /// </summary>
        public string ErrorLogUploadAddress
        {
            get; set;
        }
    }
}
