/*
 * Exposes the version, read once when the instance is built, and a DefaultCloseModel for the About
 * view.
 */
using SelviVex.Common;
using SelviVex.Mvvm.Model;

namespace SelviVex.ViewModel
{
    /// <summary>
    /// 关于界面：显示版本号
    /// </summary>
    public class AboutViewModel : ViewModelBase, IViewClose
    {
        public string Version { get; } = UpdateHelper.GetVersionStr();

        public IViewCloseModel CloseModel { get; set; } = new DefaultCloseModel();
    }
}
