/*
 * Code-behind for a user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// UpdateHintControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateHintControl : UserControl
    {
        public UpdateHintControl()
        {
            InitializeComponent();
        }
    }
}
