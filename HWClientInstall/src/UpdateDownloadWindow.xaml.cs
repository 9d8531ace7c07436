/*
 * Downloads the new versions with a progress bar, then installs them into Program._destPathDic.
 * DownloadFiles reports progress through DownloadProgress. When the reported size reaches the
 * total, DownloadProgress stops running product processes and starts the install. The window
 * closes with DialogResult true on success, or after a failure message. Closing with DialogResult
 * false asks the user to confirm.
 */
using System;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;

namespace HWClientInstall
{
    /// <summary>
    /// UpdateDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateDownloadWindow : Window
    {
        /// <summary>
        /// Full width of the progress bar. The fill width is this value times the downloaded
        /// fraction.
        /// </summary>
        private const int ProgressWidth = 400;

        public UpdateDownloadWindow()
        {
            InitializeComponent();
            rectProcessBorder.Width = ProgressWidth;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On failure the window closes with DialogResult still null, so windowClosing does not
            // prompt.
            if (!await InstallProcess.DownloadFiles(Program.GetNewVersionInfos(), DownloadProgress))
            {
                MessageBox.Show("下载失败");
                this.Close();
            }
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        public async void DownloadProgress(long downloadSize, long downloadTotalSize, string speed, string remainTime)
        {
            // For example, 30 of 120 bytes gives 0.25, a fill width of 100 and "25%".
            double fProgress = (double)downloadSize / downloadTotalSize;
            double width = ProgressWidth * fProgress;
            rectProcess.Width = width;
            int iDownloadPrecent = (int)(fProgress * 100);
            downStatus.Text = "已下载：" + iDownloadPrecent + "% （"+speed+"）";
            // Completion is detected only when the two sizes are equal, and the install is started
            // from this callback.
            if (downloadSize == downloadTotalSize)
            {
                //下载文件完成
                //停止建筑大师服务,防止Revit正在运行中,导致无法替换相关dll
                downStatus.Text = "下载完成，正在安装";

                // Every product in the install set is stopped, not just the main one.
                foreach (var item in Program._allInstallInfos)
                {
                     InstallProcess.TryStopBuildMasterProcess(item.Key);
                }
                InstallProcess.TryStopHwExploerProcess();
                bool bInstall = await InstallProcess.InstallVersionsAsync(Program._destPathDic, Program._allInstallInfos, false);
                if (!bInstall)
                {
                    MessageBox.Show("安装失败");
                    this.Close();
                }
                else
                {
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Cancelling sets DialogResult to false, which leads here. If the user does not confirm
        /// with OK, e.Cancel keeps the window open. Other closes leave DialogResult true or null
        /// and skip the prompt.
        /// </summary>
        private void windowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == false)
            {
                MessageBoxResult messageBoxRes = MessageBox.Show("确定要取消下载？","提示", MessageBoxButton.OKCancel);
                if (messageBoxRes != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
