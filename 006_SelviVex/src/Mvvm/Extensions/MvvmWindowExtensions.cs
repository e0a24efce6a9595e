/*
 * Extension methods that bind a Window to its view model and search the WPF element trees.
 * RegisterDataContext sets the DataContext. It then checks which optional interfaces the model and
 * window implement and subscribes a handler for each one: load notice, notify channel, close
 * request, closed and closing. The tree searches walk VisualTreeHelper, either up through
 * ancestors or depth-first through descendants, and return null when nothing matches.
 */
using System.Windows;
using System.Windows.Media;
using SelviVex.Mvvm.Model;

namespace SelviVex.Mvvm.Extensions
{
    public static class MvvmWindowExtensions
    {
        /// <summary>
        /// 窗体注册数据上下文MODEL
        /// </summary>
        public static T RegisterDataContext<T>(this T window, IViewModel model) where T : Window
        {
            // A null window returns null before the model is touched. A null model is allowed and
            // only clears the DataContext, because every interface test below fails for null.
            if (window == null)
                return null;

            window.DataContext = model;


            //加载后触发
            window.Loaded += (sender, args) =>
             {
                 if (model is IViewLoaded viewLoaded)
                 {
                     viewLoaded.Loaded();
                 }
             };


            //窗体消息接收
            if (window is IReceiveNotify recNotify)
            {
                // Linked only when the window answers messages and the model sends them through
                // its NotifyModel.
                if (model is ISendNotify sendNotify)
                {
                    sendNotify.NotifyModel.SetNotify(recNotify);
                }
            }


            //窗体关闭命令
            if (model is IViewClose viewModel)
            {
                viewModel.CloseModel.WindowClosed += () =>
                {
                    //判断窗体是否已关闭
                    var source=PresentationSource.FromVisual(window);
                    // FromVisual gives null once the window has closed or before it is shown, so
                    // in those cases a close request does nothing instead of calling Close on the
                    // window.
                    if (source != null)
                    {
                        window.Close();
                    }
                    
                };
            }


            //窗体关闭事件
            var closeCompleted = model as IViewCloseCompleted;
            if (closeCompleted != null)
            {
                window.Closed += (sender, args)=>
                {
                   
                    // Closed fires after the window is gone, so this handler cannot cancel;
                    // IViewClosing below can.
                    closeCompleted.CloseCompleted();
                };
            }


            //窗体关闭中事件
            var closing = model as IViewClosing;
            if(closing!=null)
            {
                window.Closing += (sender, args) =>
                {
                    // Returning true from IsCancelCloseView keeps the window open, also when the
                    // close request above started the close.
                    args.Cancel=closing.IsCancelCloseView();

                };
            }


            return window;
        }



        /// <summary>
        /// 按名称查找
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T FindName<T>(this FrameworkElement source, string name) where T:DependencyObject
        {
            // Looks up name in the element's name scope. A missing name and an element of another
            // type both give null.
            return source.FindName(name) as T;
        }


        /// <summary>
        /// 获取是否是设计模式
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static bool GetIsInDesignMode(this DependencyObject control)
        {
            return System.ComponentModel.DesignerProperties.GetIsInDesignMode(control);

        }

        /// <summary>
        /// 查找向上第一个父类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(this DependencyObject source) where T : DependencyObject
        {
            // Starts with source itself and matches the exact type only, so a subclass of T is
            // walked past. Reaching the root gives null.
            while (source != null && source.GetType() != typeof(T))
            {

                source = VisualTreeHelper.GetParent(source);
            }

            return source as T;

        }


        /// <summary>
        /// 查找向下第一个子类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            // 枚举所有的子元素
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                // 获取child.
                var child = VisualTreeHelper.GetChild(parent, i);

                // 判断child的类型是否是需要查找的类型
                if (child.GetType() == typeof(T))
                {
                    // 返回找到的控件
                    return child as T;
                }
                else
                {
                    // 在child中递归查找
                    var grandChild = child.FindVisualChild<T>();

                    // 判断是否找到
                    if (grandChild != null)
                    {
                        // Each child's whole subtree is searched before its next sibling, so the
                        // first match in depth-first order wins.
                        return grandChild;
                    }
                }
            }

            // The parent itself is never compared, and a subclass of T does not match.
            return null;
        }

        /// <summary>
        /// 通过控件名称获取控件
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T FindVisualChildByName<T>(this DependencyObject parent, string name) where T : DependencyObject
        {
            // 枚举所有的子元素
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                // 获取child.
                var child = VisualTreeHelper.GetChild(parent, i);

                // 转换
                var frameworkElement = child as T;

                // 判断frameworkElement的类型是否是需要查找的类型,然后判断名称是否相同
                if (frameworkElement != null && frameworkElement.GetValue(FrameworkElement.NameProperty) as string == name)
                {
                    // 返回找到的控件
                    return frameworkElement;
                }
                else
                {
                    // 在child中递归查找
                    var grandChild = child.FindVisualChildByName<T>(name);

                    // 判断是否找到
                    if (grandChild != null)
                    {
                        // Unlike FindVisualChild, the "as T" test accepts subclasses of T. The
                        // parent itself is not checked, and the first element with that name in
                        // depth-first order is returned.
                        return grandChild;
                    }
                }
            }

            return null;
        }
    }
}
