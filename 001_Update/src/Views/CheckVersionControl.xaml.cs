/*
 * Code-behind for a XAML user control; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// CheckVersionControl.xaml 的交互逻辑
    /// </summary>
    public partial class CheckVersionControl : UserControl
    {
        public CheckVersionControl()
        {
            InitializeComponent();
        }
    }
}
