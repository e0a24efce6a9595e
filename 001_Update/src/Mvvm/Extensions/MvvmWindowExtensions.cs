/*
 * Connects a WPF window to its view model according to the optional interfaces the model
 * implements: load, close request, closing veto, closed notice, and a notify channel back to the
 * window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Update.Mvvm.Model;


namespace Update.Mvvm.Extensions
{
    public static class MvvmWindowExtensions
    {
        /// <summary>
        /// 注册数据上下文
        /// </summary>
        public static T RegisterDataContext<T>(this T window, IViewModel model) where T : Window
        {
            // A null window is returned as is, and the model is left untouched.
            if (window == null)
            {
                return window;
            }
            window.DataContext = model;
            window.Loaded += viewLoaded;

            // Gives the model's notify sender the window to call, which SendNotifyModel needs
            // before any SendNotify.
            if (window is IReceiveNotify notify && model is ISendNotify sendNotify)
            {
                sendNotify.NotifyModel.SetNotify(notify);
            }

            if (model is IViewClose mv)
            {
                mv.CloseModel.WindowClosed += windowClosed;
            }

            IViewCloseCompleted closeCompleted;
            if ((closeCompleted = (model as IViewCloseCompleted)) != null)
            {
                window.Closed += viewClosed;
            }

            IViewClosing closing;
            if ((closing = (model as IViewClosing)) != null)
            {
                window.Closing += viewClosing;
            }

            return window;

            void windowClosed()
            {
                // Only a window still attached to a presentation source is closed, so a close
                // request after the window is gone does nothing.
                if (PresentationSource.FromVisual(window) != null)
                {
                    window.Close();
                }
            }

            void viewLoaded(object sender, RoutedEventArgs args)
            {
                // The interface is checked each time Loaded fires, not at registration.
                if (model is IViewLoaded viewLoaded)
                {
                    viewLoaded.Loaded();
                }
            }

            void viewClosed(object sender, EventArgs args)
            {
                closeCompleted.CloseCompleted();
            }

            void viewClosing(object sender, System.ComponentModel.CancelEventArgs args)
            {
                // The model can veto closing by returning true.
                args.Cancel = closing.IsCancelCloseView();
            }
        }

        /// <summary>
        /// 获取是否是设计模式
        /// </summary>
        public static bool GetIsInDesignMode(this DependencyObject control)
        {
            return DesignerProperties.GetIsInDesignMode(control);
        }
    }
}
