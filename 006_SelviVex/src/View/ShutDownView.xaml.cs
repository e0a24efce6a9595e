/*
 * Code-behind for the shutdown prompt window; App binds its view model and shows it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelviVex.View
{
    /// <summary>
    /// ShutDownView.xaml 的交互逻辑
    /// </summary>
    public partial class ShutDownView : Window
    {
        public ShutDownView()
        {
            InitializeComponent();
        }
    }
}
