/*
 * Backs the main window. CheckUpdateCommand hands a check to the injected UpdateHelper, and
 * AboutCommand posts the injected AboutViewModel through NotifyModel under the key
 * NotifyKey.OpenAboutView. Version is read once in the constructor.
 */
using System.Windows.Input;
using Microsoft.Xaml.Behaviors.Core;
using SelviVex.Common;
using SelviVex.Mvvm.Model;

namespace SelviVex.ViewModel
{
    /// <summary>
    /// 主界面：显示版本号，检查更新，打开关于界面
    /// </summary>
    public class MainViewModel : ViewModelBase, ISendNotify
    {
        private readonly UpdateHelper _updateHelper;
        private readonly AboutViewModel _aboutModel;

        public MainViewModel(UpdateHelper updateHelper, AboutViewModel aboutModel)
        {
            _updateHelper = updateHelper;
            // The same AboutViewModel instance is posted each time About is used.
            _aboutModel = aboutModel;
            // Set once here. As a get-only property it never raises PropertyChanged.
            Version = UpdateHelper.GetVersionStr();
            CheckUpdateCommand = new ActionCommand(CheckUpdate);
            AboutCommand = new ActionCommand(OpenAbout);
        }

        public string Version { get; }

        public ICommand CheckUpdateCommand { get; set; }

        public ICommand AboutCommand { get; set; }

        public SendNotifyModel NotifyModel { get; set; } = new SendNotifyModel();

        /// <summary>
        /// 手动检查更新
        /// </summary>
        private void CheckUpdate()
        {
            _updateHelper.StartCheck(false);
        }

        private void OpenAbout()
        {
            NotifyModel.PostNotify(NotifyKey.OpenAboutView, _aboutModel);
        }
    }
}
