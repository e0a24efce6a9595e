/*
 * Code-behind for a XAML user control; the constructor only loads its markup definition.
 */
using System.Windows.Controls;

namespace Update.Views
{
    /// <summary>
    /// UpdateCompletedControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateCompletedControl : UserControl
    {
        public UpdateCompletedControl()
        {
            InitializeComponent();
        }
    }
}
