/*
 * User control whose code-behind only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// UpdateErrorControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateErrorControl : UserControl
    {
        public UpdateErrorControl()
        {
            InitializeComponent();
        }
    }
}
