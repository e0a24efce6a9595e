/*
 * Starts the application: it exits when the OnlyLoginOne check fails, otherwise builds the Autofac
 * container, sets up analytics, starts the device and self-check helpers, shows the main window
 * unless launched with -autorun, then registers auto start and starts updating. The main and
 * shutdown windows are built lazily and dropped from their fields on close. Device shutdown
 * requests either power off at once or go through a ShutDownView whose view model reports a bool
 * back to the same DeviceHelper.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Autofac;
using CentralControlTransferLib.Command;
using Newtonsoft.Json;
using AlreRa;
using SelviVex.Common;
using SelviVex.Common.NamePipe;
using SelviVex.Log;
using SelviVex.Mvvm.Extensions;
using SelviVex.ServiceLocator;
using SelviVex.View;
using SelviVex.ViewModel;

namespace SelviVex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private OnlyLoginOne _loginOne;
        private MainView _mainView;
        private ShutDownView _shutDownView;

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            Environment.SetEnvironmentVariable("appdata", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            _loginOne = new OnlyLoginOne();
            // When CheckCanLogin returns false, the process exits with code 0 before any other
            // setup runs.
            if (!_loginOne.CheckCanLogin())
            {
                Environment.Exit(0);
                return;
            }
            _loginOne.OtherLogin += LoginOneOnOtherLogin;
            SystemSleep.PreventForCurrentThread(true);
            // With OnExplicitShutdown the app keeps running with no window open, which an -autorun
            // start relies on, since it never shows MainView.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // The container is built before InitDevice and the UpdateHelper lookup, which resolve
            // types through AutofacLocator.Current.
            AutofacBuildHelper.InitContainer(null);
            InitYnDataAnalytics();
            InitDevice();
            if (!GetIsAutoRun())
            {
                OpenMainView();
            } 
            else
            {
                LogHelper.Info("开机自启动，不显示主窗口");
            }
            AutoStartHelper.SetAutoStart();
            var update = AutofacLocator.Current.Resolve<UpdateHelper>();
            update.StartSelfUpdate();
            update.StartCheck(true);
        }

        private void InitDevice()
        {
            var device = AutofacLocator.Current.Resolve<DeviceHelper>();
            device.ShutDown += DeviceHelperOnShutDown;
            device.Start();
            var selfCheck = AutofacLocator.Current.Resolve<SelfCheckHelper>();
            // Each self-check result is forwarded to this same DeviceHelper through SendSelfCheck.
            selfCheck.ShowSelfCheck += info => SelfCheckOnShowSelfCheck(device, info);
            selfCheck.Start();
        }

        private void SelfCheckOnShowSelfCheck(DeviceHelper deviceHelper, SelfCheckInfo info)
        {
            deviceHelper.SendSelfCheck(info);
        }

        /// <summary>
        /// Compares the last argument exactly and case-sensitively: app.exe -autorun gives true,
        /// but app.exe -autorun -x gives false, and so does a bare app.exe, whose last element is
        /// the program path.
        /// </summary>
        private bool GetIsAutoRun()
        {
            var cmdStr = GetAutoRunCommand();
            return cmdStr == "-autorun";
        }

        private string GetAutoRunCommand()
        {
            var args = Environment.GetCommandLineArgs();
            if (args == null)
            {
                return null;
            }

            return args.LastOrDefault();
        }

        /// <summary>
        /// When isMust is true, it awaits ShutDownZk(true) and then powers off with no prompt. When
        /// it is false, it shows or brings forward a single ShutDownView on the UI thread and
        /// leaves the decision to its view model.
        /// </summary>
        private async void DeviceHelperOnShutDown(DeviceHelper deviceHelper, bool isMust)
        {
            LogHelper.Info($"接收到关机指令：{isMust}");
            if (isMust)
            {
                await deviceHelper.ShutDownZk(true);
                ShutDownHelper.ShutDownComputer();
            }
            else
            {
                Current.Dispatcher.Invoke(() =>
                {
                    if (_shutDownView == null)
                    {
                        _shutDownView = new ShutDownView();
                        // Clearing the field on close makes the next request build a new window
                        // and view model, since a closed WPF Window cannot be shown again.
                        _shutDownView.Closed += (sender, args) => _shutDownView = null;
                        var shutDownModel = AutofacLocator.Current.Resolve<ShutDownViewModel>();
                        shutDownModel.ShutDown += isShutDown => ModelOnShutDown(deviceHelper, isShutDown);
                        _shutDownView.RegisterDataContext(shutDownModel);
                        _shutDownView.Show();
                    }
                    _shutDownView.Show();
                    _shutDownView.Activate();
                });
            }
        }

        /// <summary>
        /// ShutDownZk always receives the choice; the computer is powered off only when the choice
        /// is true, after that call completes.
        /// </summary>
        private async void ModelOnShutDown(DeviceHelper deviceHelper, bool isShutDown)
        {
            await deviceHelper.ShutDownZk(isShutDown);
            if (isShutDown)
            {
                ShutDownHelper.ShutDownComputer();
            }
        }

        /// <summary>
        /// WPF windows must be created and shown on the dispatcher thread, so OpenMainView runs
        /// through Current.Dispatcher.Invoke.
        /// </summary>
        private void LoginOneOnOtherLogin()
        {
            Current.Dispatcher.Invoke(OpenMainView);
        }


        private void OpenMainView()
        {
            if (_mainView == null)
            {
                _mainView = new MainView();
                var mainViewModel = AutofacLocator.Current.Resolve<MainViewModel>();
                _mainView.RegisterDataContext(mainViewModel);
                _mainView.Closed += MainViewOnClosed;
            }
            _mainView.Show();
            _mainView.Activate();
            if (_mainView.WindowState == WindowState.Minimized)
            {
                _mainView.WindowState = WindowState.Normal;
            }
        }

        private void MainViewOnClosed(object sender, EventArgs e)
        {
            _mainView = null;
        }

        /// <summary>
        /// Reads ProductCode and ProductVersion from the PreUpdateInfo section of
        /// Update\UpdateConfig.ini under the base directory. If the file is absent, it logs and
        /// returns null without registering any analytics instance.
        /// </summary>
        private YNDataAnalytics InitYnDataAnalytics()
        {
            var updateIni = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update", "UpdateConfig.ini");
            if (!File.Exists(updateIni))
            {
                LogHelper.Info("更新配置文件不存在，启动数据分析失败");
                return null;
            }

            var productCode = IniHelper.ReadValue(updateIni, "PreUpdateInfo", "ProductCode");
            var productVersion = IniHelper.ReadValue(updateIni, "PreUpdateInfo", "ProductVersion");
            var analytics = YNDataAnalyticsManager.GetYNDataAnalytics(JsonConvert.SerializeObject, ProductLine.Tordenex, productCode, productVersion);
            analytics.RegisterViewShowTrack().RegisterButtonClickTrack();
            YNDataAnalyticsLocator.SetCurrent(analytics);
            return analytics;
        }
    }
}
