/*
 * Close model whose command raises WindowClosed, which RegisterDataContext subscribes to so that
 * the bound window closes.
 */
using System.Windows.Input;

namespace Update.Mvvm.Model
{
    public class DefaultCloseModel : IViewCloseModel
    {
        public DefaultCloseModel()
        {
            CloseCommand = new Microsoft.Xaml.Behaviors.Core.ActionCommand(Close);
        }

        public ICommand CloseCommand
        {
            get; set;
        }

        /// <summary>
        /// 关闭view
        /// </summary>
        public void Close()
        {
            // With no subscriber, closing does nothing.
            WindowClosed?.Invoke();
        }

        /// <summary>
        /// view关闭事件
        /// </summary>
        public event WindowClosedHandel WindowClosed;
    }
}
