/*
 * Code-behind for a user control whose constructor just loads the XAML layout.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// DownloadControl.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadControl : UserControl
    {
        public DownloadControl()
        {
            InitializeComponent();
        }
    }
}
