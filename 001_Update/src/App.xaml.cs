/*
 * Starts the updater. When CheckCanRun returns false the process exits at once with code 0.
 * Otherwise it turns the command-line arguments into an update type, resolves the AbstractUpdate
 * registered under that key in the Autofac container, subscribes to its OpenWindow event and
 * starts the check. No window exists until the handler raises OpenWindow.
 */
using System;
using System.Configuration;
using System.Windows;
using Autofac;
using Update.Common;
using Update.Log;
using Update.Model;
using Update.Mvvm.Extensions;
using Update.Mvvm.Model;
using Update.UpdateHandel;
using Update.Views;

namespace Update
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            if (!OnlyLoginOne.CheckCanRun())
            {
                Environment.Exit(0);
                return;
            }
            SetLogDir();
            var updateType = UpdateHelper.GetUpdateType(e.Args);
            var updateHandel = BuilderExtensions.InitContainer().ResolveKeyed<AbstractUpdate>(updateType);
            // Subscribe before StartCheckUpdate, because a handler may raise OpenWindow straight
            // away.
            updateHandel.OpenWindow += OpenUpdateWindow;
            updateHandel.StartCheckUpdate();
        }

        private void OpenUpdateWindow(IViewModel viewmodel)
        {
            var mainWindow = new MainWindow();
            mainWindow.RegisterDataContext(viewmodel);
            mainWindow.Topmost = true;
            mainWindow.Show();
        }

        private void SetLogDir()
        {
            var logName = ConfigurationManager.AppSettings["cacheName"];
            // Copies the cacheName app setting into the process environment variable log_home.
            Environment.SetEnvironmentVariable("log_home", logName);
        }
    }
}
