/*
 * Code-behind for a XAML user control; all it does is load the markup.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// NewVersionControl.xaml 的交互逻辑
    /// </summary>
    public partial class NewVersionControl : UserControl
    {
        public NewVersionControl()
        {
            InitializeComponent();
        }
    }
}
