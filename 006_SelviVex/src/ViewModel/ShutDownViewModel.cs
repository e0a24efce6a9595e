/*
 * Both commands go through OnShutDown: it raises ShutDown with the choice first and then calls
 * CloseModel.Close.
 */
using System;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors.Core;
using SelviVex.Mvvm.Model;

namespace SelviVex.ViewModel
{
    /// <summary>
    /// 关机确认：ShutDown 以 true 表示关机，以 false 表示取消，之后关闭窗口
    /// </summary>
    public class ShutDownViewModel : ViewModelBase, IViewClose
    {
        public ShutDownViewModel()
        {
            ShutDownCommand = new ActionCommand(() => OnShutDown(true));
            CancelCommand = new ActionCommand(() => OnShutDown(false));
        }

        public event Action<bool> ShutDown;

        public ICommand ShutDownCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public IViewCloseModel CloseModel { get; set; } = new DefaultCloseModel();

        private void OnShutDown(bool isShutDown)
        {
            // With no subscriber the choice is dropped, but the view is still closed.
            ShutDown?.Invoke(isShutDown);
            CloseModel.Close();
        }
    }
}
