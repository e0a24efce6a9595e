using System.Windows;
using System.Windows.Input;

namespace Update.Mvvm.Model
{
    /// <summary>
    /// Links a view model to its window through a close command, a close call and a closed
    /// notification.
    /// </summary>
    public interface IViewCloseModel
    {
        /// <summary>
        /// 关闭视图命令
        /// </summary>
        ICommand CloseCommand { get; set; }

        /// <summary>
        /// 窗口已经关闭事件
        /// </summary>
        event WindowClosedHandel WindowClosed;

        /// <summary>
        /// 关闭
        /// </summary>
        void Close();
    }
}
