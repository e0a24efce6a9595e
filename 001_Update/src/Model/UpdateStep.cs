namespace Update.Model
{
    /// <summary>
    /// 更新步骤，界面按步骤显示对应的控件
    /// </summary>
    public enum UpdateStep
    {
        /// <summary>
        /// 检查版本
        /// </summary>
        CheckVersion,
        /// <summary>
        /// 显示更新提示
        /// </summary>
        ShowUpdateHint,
        /// <summary>
        /// 已是最新版本
        /// </summary>
        NoRefresh,
        /// <summary>
        /// 下载文件
        /// </summary>
        DownloadFile,
        /// <summary>
        /// 解压文件
        /// </summary>
        UnZipFile,
        /// <summary>
        /// 更新完成
        /// </summary>
        UpdateCompleted,
        /// <summary>
        /// 更新出错
        /// </summary>
        Error
    }
}
