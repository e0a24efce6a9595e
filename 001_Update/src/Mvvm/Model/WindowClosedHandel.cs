namespace Update.Mvvm.Model
{
    /// <summary>
    /// 窗口已经关闭委托
    /// </summary>
    public delegate void WindowClosedHandel();
}
