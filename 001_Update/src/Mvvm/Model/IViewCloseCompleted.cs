/*
 * Marks a view model with one callback to run after its window closes.
 */
namespace Update.Mvvm.Model
{
    /// <summary>
    /// 当窗口关闭完成时调用
    /// </summary>
   public interface IViewCloseCompleted : IViewModel
    {
        void CloseCompleted();
    }
}
