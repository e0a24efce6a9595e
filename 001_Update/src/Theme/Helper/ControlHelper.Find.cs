/*
 * Searches the WPF visual tree depth first for a descendant of type T with a matching Name, and
 * returns null when none matches.
 */
using System.Windows;
using System.Windows.Media;

namespace Update.Theme.Helper
{
    static public partial class ControlHelper
    {
        /// <summary>
        /// 通过控件名称获取控件：深度优先查找第一个名称相同的 T
        /// </summary>
        private static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // A child that matches on both type and name is returned before its own children
                // are searched.
                if (child is T element && element.GetValue(FrameworkElement.NameProperty) as string == name)
                {
                    return element;
                }

                // The search goes into this child before the next sibling, so a deep match under
                // an earlier child wins over a shallow match later.
                var grandChild = FindVisualChildByName<T>(child, name);
                if (grandChild != null)
                {
                    return grandChild;
                }
            }

            return null;
        }
    }
}
