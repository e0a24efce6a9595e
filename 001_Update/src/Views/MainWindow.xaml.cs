/*
 * Window that shows the update view model. It loads its markup and sets its icon from update.ico
 * in the application's base directory, not the working directory.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Update.Model;
using Update.ViewModels;

namespace Update.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Icon = new BitmapImage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.ico")));
        }
    }
}
