/*
 * Code-behind for the About window; it only loads its XAML, and its data context is set by its
 * opener.
 */
using System.Windows;
using System.Windows.Controls;
using SelviVex.ViewModel;

namespace SelviVex.View
{
    /// <summary>
    /// AboutView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
