namespace Update.Mvvm.Model
{
    /// <summary>
    /// 窗口视图加载
    /// </summary>
    public interface IViewLoaded:IViewModel
    {
        /// <summary>
        /// Hook for work that needs the view to be loaded first.
        /// </summary>
        void Loaded();
    }
}
