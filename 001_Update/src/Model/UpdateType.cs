namespace Update.Model
{
    /// <summary>
    /// 更新类型
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// 自动更新：有新版本时才显示窗口
        /// </summary>
        Auto,
        /// <summary>
        /// 手动更新：立即显示窗口
        /// </summary>
        Manual
    }
}
