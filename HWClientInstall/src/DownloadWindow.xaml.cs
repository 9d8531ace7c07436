/*
 * Drives the install step: it fetches version and download data for the products in
 * Program._allInstallInfos and drops the products that need no update. It then either installs
 * straight from local files (offline install) or downloads the packages and installs when the
 * download finishes. windowLoaded starts DownloadFiles, which awaits Apply on a worker thread. On
 * the online path, DownloadFiles hands DownloadProgress to InstallProcess.DownloadFiles as its
 * callback, and that callback starts the install. Success sets DialogResult to true before
 * closing, which lets WindowClosing skip its confirmation prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Net.NetworkInformation;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;

namespace HWClientInstall
{
    /// <summary>
    /// 下载窗口
    /// </summary>
    public partial class DownloadWindow : Window
    {
        /// <summary>
        /// Pixel width shared by the progress border and the fill bar, so a fill at 100% exactly
        /// matches the border.
        /// </summary>
        private const int ProgressWidth = 700;
        public DownloadWindow()
        {
            InitializeComponent();
            this.rectProcessBorder.Width = ProgressWidth;
        }

        private void windowLoaded(object sender, RoutedEventArgs e)
        {
            this.introduceImg.Source=new BitmapImage(new Uri(@"../Image/jzIntroduce.png", UriKind.Relative));

            if (Program._bOfflineInstall)
            {
                this.downStatus.Text = "正在安装...";
            }
            //使用异步下载
            this.DownloadFiles();
        }

        private async Task<bool> Apply()
        {
            return await System.Threading.Tasks.Task.Run(() =>
            {
                if (!Program._bUserDefineInstall)
                {
                    // Only the quick install fetches the version list here; a user-defined install
                    // uses whatever Program._allInstallInfos already holds. The main product must
                    // be present afterwards or nothing is installed.
                    if (!InstallProcess.PreparAllInfos(Program._mainInstallProductId, Program._requestVersion, Program._bContainOtherProduct, Program._allInstallInfos) || Program._allInstallInfos.Count < 1 || !Program._allInstallInfos.ContainsKey(Program._mainInstallProductId))
                    {
                        MessageBox.Show("向服务器请求版本出错");
                        return false;
                    }
                }

                if (Program._bContainOtherProduct)
                {
                    List<int> delProducts = new List<int>();
                    foreach (int curProductId in Program._allInstallInfos.Keys)
                    {
                        if (curProductId==Program._mainInstallProductId)
                        {
                            continue;
                        }

                        // Despite its name, bNeedDel set to true keeps the product: if the root
                        // folder or entry DLL of any installed copy is missing, the product is
                        // reinstalled.
                        bool bNeedDel = false;
                        // Versions are compared part by part, e.g. "2.10" is greater than "2.9".
                        string maxOldVersion = "";
                        foreach (OldVersionInfo oldVer in Program._allInstallInfos[curProductId].Item2)
                        {
                            if (!Directory.Exists(oldVer._rootPath) || !File.Exists(oldVer._entryDllPath))
                            {
                                bNeedDel = true;
                                break;
                            }
                            if (InstallProcess.CompareVersion(oldVer._versionName, maxOldVersion) > 0)
                            {
                                maxOldVersion = oldVer._versionName;
                            }
                        }

                        // A product whose offered version is not above its highest installed one
                        // is dropped. For example, installed "2.10" with offered "2.10" is
                        // removed, while installed "2.9" with offered "2.10" stays.
                        if (!bNeedDel && InstallProcess.CompareVersion(Program._allInstallInfos[curProductId].Item1._versionName, maxOldVersion) <= 0)
                        {
                            delProducts.Add(curProductId);
                        }
                    }
                    // Removal waits for this second loop so the collection is not changed while
                    // its Keys are being enumerated above.
                    foreach (int productId in delProducts)
                    {
                        Program._allInstallInfos.Remove(productId);
                    }
                }

                // An offline install uses local packages, so no download URLs are requested;
                // online, the main product must still have an entry after ApplyDownloadUrl.
                if (!Program._bOfflineInstall)
                {
                    InstallProcess.ApplyDownloadUrl(Program._allInstallInfos);
                    if (Program._allInstallInfos.Count < 1 || !Program._allInstallInfos.ContainsKey(Program._mainInstallProductId))
                    {
                        MessageBox.Show("向服务器请求下载地址出错");
                        return false;
                    }
                }

                return true;
            });
        }

        public async void DownloadFiles()
        {
            DebugLog.WriteDebugLog("申请最新版本，下载地址", 0);
            // Apply has already shown its own message; the window stays open, and closing it goes
            // through the WindowClosing prompt.
            if (!await Apply())
            {
                return;
            }

            if (Program._bOfflineInstall)
            {
                
                downStatus.Text = "解压完成，正在安装...";

                // Offline, nothing is downloaded, so the install starts here instead of from
                // DownloadProgress.
                bool result = await InstallProcess.InstallVersionsAsync(Program._destPathDic, Program._allInstallInfos, true);

                if (!result)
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
            else
            {
                // On success this method simply ends; DownloadProgress starts the install later,
                // when the reported size reaches the total.
                if (!await InstallProcess.DownloadFiles(Program.GetNewVersionInfos(), DownloadProgress))
                {
                    MessageBox.Show("下载失败");
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Called by InstallProcess.DownloadFiles with byte counts and preformatted speed and time
        /// strings. It updates WPF controls, so it has to run on the UI thread. remainTime is not
        /// displayed.
        /// </summary>
        public async void DownloadProgress(long downloadSize, long downloadTotalSize, string speed, string remainTime)
        { 
            // Example: 350 of 1000 bytes gives 0.35, a fill of 245 pixels and the text 35%; the
            // int cast truncates, so 99.9% shows as 99.
            double progress = (double)downloadSize / downloadTotalSize;
            double pWidth = ProgressWidth * progress;
            rectProcess.Width = pWidth;

            int progressPercent = (int)(progress * 100);
            this.downStatus.Text = "已下载：" + progressPercent + "% （" + speed + "）";

            // The install runs only when downloadSize exactly equals downloadTotalSize; every
            // other call just redraws the progress.
            if (downloadSize != downloadTotalSize)
            {
                return;
            }

            DebugLog.WriteDebugLog("下载完成,正在安装", 0);

            this.downStatus.Text = "下载完成，正在安装...";
            bool result = await InstallProcess.InstallVersionsAsync(Program._destPathDic, Program._allInstallInfos, true);
            if (!result)
            {
                MessageBox.Show("安装失败");
                this.Close();
            }
            else
            {
                // DialogResult is set before Close so that WindowClosing sees true and does not
                // ask for confirmation.
                this.DialogResult = true;
                this.Close();
            }
        }
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // A null or false DialogResult counts as not finished, so the failure paths that call
            // Close also show this prompt; any answer other than OK keeps the window open.
            if(!(this.DialogResult?.Equals(true)?? false))
            {
                MessageBoxResult result = MessageBox.Show("正在下载，确定要关闭？", "提示", MessageBoxButton.OKCancel);
                if (MessageBoxResult.OK != result)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
