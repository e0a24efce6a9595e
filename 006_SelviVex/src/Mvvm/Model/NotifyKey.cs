namespace SelviVex.Mvvm.Model
{
    /// <summary>
    /// 通知key
    /// </summary>
    public enum NotifyKey
    {
        /// <summary>
        /// 获取窗口
        /// </summary>
        GetWindow,
        /// <summary>
        /// 打开关于界面
        /// </summary>
        OpenAboutView
    }
}
