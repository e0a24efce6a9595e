/*
 * Code-behind for the loading user control; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyteTix.View.Loading
{
    /// <summary>
    /// LoadingControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingControl : UserControl
    {
        public LoadingControl()
        {
            InitializeComponent();
        }
    }
}
