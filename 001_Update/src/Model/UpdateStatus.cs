namespace Update.Model
{
    /// <summary>
    /// 检查更新的结果
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// 有新版本
        /// </summary>
        Success,
        /// <summary>
        /// 没有新版本
        /// </summary>
        NoRefresh,
        /// <summary>
        /// 检查失败
        /// </summary>
        Error
    }
}
