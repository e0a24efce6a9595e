/*
 * User control code-behind; its constructor only initializes the XAML content.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// UnzipControl.xaml 的交互逻辑
    /// </summary>
    public partial class UnzipControl : UserControl
    {
        public UnzipControl()
        {
            InitializeComponent();
        }
    }
}
