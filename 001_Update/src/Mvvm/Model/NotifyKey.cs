namespace Update.Mvvm.Model
{
    /// <summary>
    /// 通知key
    /// </summary>
    public enum NotifyKey
    {
        /// <summary>
        /// 获取窗口
        /// </summary>
        GetWindow
    }
}
