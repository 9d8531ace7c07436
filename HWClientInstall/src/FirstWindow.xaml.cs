/*
 * Lets the user choose between a quick install and a user-defined install once the checkbox is
 * ticked. Each choice runs prerequisite checks for the network, Revit and its Addin folder. It
 * then records the choice in Program._bUserDefineInstall and closes with DialogResult true. A
 * failed check shows a message and leaves the window open. The flag later decides whether
 * DownloadWindow.Apply fetches the version info itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace HWClientInstall
{
    /// <summary>
    /// FirstWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FirstWindow : Window
    {
        public FirstWindow()
        {
            InitializeComponent();
            // The title is the main product's display name from ValidProductInfo followed by "安装",
            // so Program._mainInstallProductId must already be set.
            string title = InstallProcess.ValidProductInfo[Program._mainInstallProductId].Item1 + "安装";
            this.Title = title;
        }

        private void windowLoaded(object sender, RoutedEventArgs e)
        {
            productPic.Source = new BitmapImage(new Uri(@"../Image/jz.png", UriKind.Relative));
        }

        private void fastBtn_Click(object sender, RoutedEventArgs e)
        {
            // The three product processes and the explorer process are stopped before any check
            // runs, so they stay stopped even if a later check fails.
            InstallProcess.TryStopBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_JZ);
            InstallProcess.TryStopBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_JD);
            InstallProcess.TryStopBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_SG);
            InstallProcess.TryStopHwExploerProcess();
            if (!InstallProcess.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            if (!InstallProcess.IsInstallRevit())
            {
                MessageBox.Show("本机未安装Revit，请先正确安装Revit!");
                return;
            }

            if (!InstallProcess.IsHaveAddinDirectory())
            {
                MessageBox.Show("未找到Addin目录，请先确认Revit已经安装完整!");
                return;
            }
            // Only the quick install refuses to continue while Revit is running; the user-defined
            // path skips both this check and the process stops above.
            if (InstallProcess.IsRevitRunning())
            {
                MessageBox.Show("Revit正在运行，请关闭Revit后重试!");
                return;
            }

            Program._bUserDefineInstall = false;

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Runs the same network, Revit and Addin checks as the quick install, then sets the flag
        /// to true so that DownloadWindow.Apply keeps the existing Program._allInstallInfos instead
        /// of fetching it.
        /// </summary>
        private void UserDefineInstall(object sender, MouseButtonEventArgs e)
        {
            if (!InstallProcess.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            if (!InstallProcess.IsInstallRevit())
            {
                MessageBox.Show("本机未安装Revit，请先正确安装Revit!");
                return;
            }

            if (!InstallProcess.IsHaveAddinDirectory())
            {
                MessageBox.Show("未找到Addin目录，请先确认Revit已经安装完整!");
                return;
            }

            Program._bUserDefineInstall = true;

            this.DialogResult = true;
            this.Close();
        }

        private void ClickUserProtocal(object sender, MouseButtonEventArgs e)
        {
            // Opens a web page in the default browser; any exception from starting it is caught so
            // the click cannot crash the window.
            try
            {
                Process.Start("http://www.vendor-site.example/relevant/user_agreement");
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        private void checkClick(object sender, RoutedEventArgs e)
        {
            CheckBox cbox = sender as CheckBox;
            // A null IsChecked counts as unchecked, so both install options stay disabled until
            // the box is actually ticked.
            if (cbox.IsChecked??false)
            {
                this.fastBtn.IsEnabled = true;
                this.userDefLabel.IsEnabled = true;
                this.userDefLabel.Foreground = Brushes.Blue;
            }
            else
            {
                this.fastBtn.IsEnabled = false;
                this.userDefLabel.IsEnabled = false;
                this.userDefLabel.Foreground = Brushes.Gray;
            }
        }
    }
}
