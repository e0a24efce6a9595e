namespace Update.Mvvm.Model
{
    /// <summary>
    /// 在窗口关闭过程中调用
    /// </summary>
   public interface IViewClosing:IViewModel
    {
        /// <summary>
        /// 是否可以取消关闭
        /// </summary>
        /// <returns></returns>
        bool IsCancelCloseView();
    }
}
