/*
 * Main window that answers notifications by key: it hands itself out as the window, or opens a
 * modal About window bound to the supplied view model.
 */
using System.Windows;
using System.Windows.Controls;
using SelviVex.Mvvm.Extensions;
using SelviVex.Mvvm.Model;
using SelviVex.ViewModel;

namespace SelviVex.View
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : Window, IReceiveNotify
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns this window for GetWindow and returns null for every other key; a param that is
        /// not an AboutViewModel reaches OpenAboutView as null.
        /// </summary>
        public object ReceiveNotify(NotifyKey key, object param = null)
        {
            switch (key)
            {
                case NotifyKey.GetWindow:
                    return this;
                case NotifyKey.OpenAboutView:
                    OpenAboutView(param as AboutViewModel);
                    break;
            }

            return null;
        }

        /// <summary>
        /// Owner plus CenterOwner centers the dialog over this window, and ShowDialog blocks until
        /// it closes.
        /// </summary>
        private void OpenAboutView(AboutViewModel aboutModel)
        {
            var aboutView = new AboutView();
            aboutView.RegisterDataContext(aboutModel);
            aboutView.Owner = this;
            aboutView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aboutView.ShowDialog();
        }
    }
}
