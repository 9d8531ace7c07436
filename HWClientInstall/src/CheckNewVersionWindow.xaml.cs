/*
 * Asks the server for the newest release of one product and decides whether it is newer than the
 * version the caller passes in. CheckNewVersion runs the request on a worker thread through
 * ApplyNewVersion. It then either shows an up-to-date message with a close button or closes the
 * window at once. CheckNewVersion_Silent makes the same check synchronously with no UI. Both leave
 * the answer in the public _bHasNewVersion field, and the fetched data in _newVersion and
 * _allOldVersions, for a caller to read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.NetworkInformation;

namespace HWClientInstall
{
    /// <summary>
    /// CheckNewVersionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckNewVersionWindow : Window
    {
        public int _updateProductId;
        public List<OldVersionInfo> _allOldVersions = new List<OldVersionInfo>();
        public NewVersionInfo _newVersion = new NewVersionInfo();

        public string _curVersion;
        /// <summary>
        /// Stays false when the server request fails, because both check paths return before they
        /// assign it.
        /// </summary>
        public bool _bHasNewVersion;

        /// <summary>
        /// curVersion is compared part by part against the server's version name
        /// (InstallProcess.CompareVersion).
        /// </summary>
        public CheckNewVersionWindow(int updateProductId,string curVersion)
        {
            InitializeComponent();

            _updateProductId = updateProductId;
            _curVersion = curVersion;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CheckNewVersion();
            // CheckNewVersion yields at its first await, so this hides the button while the
            // request runs; only the up-to-date branch shows it again.
            checkBtn.Visibility = Visibility.Collapsed;
        }

        public async void CheckNewVersion()
        {
            if (!await ApplyNewVersion())
            {
                return;
            }

            // A result of 0 or more means the current version is equal to or newer than the
            // server's, e.g. current "2.10" against server "2.9", so there is nothing to update.
            if (InstallProcess.CompareVersion(_curVersion, _newVersion._versionName) >= 0)
            {
                _bHasNewVersion = false;
                checkBtn.Visibility = Visibility.Visible;
                busyBox.Visibility = Visibility.Collapsed;
                showLabel.Text = "已经是最新版本！"; 
                return;
            }

            _bHasNewVersion = true;

            // When a newer version exists the window closes at once with no message, and the
            // caller tells the two outcomes apart by _bHasNewVersion.
            this.Close();
        }

        private async System.Threading.Tasks.Task<bool> ApplyNewVersion()
        {
            return await System.Threading.Tasks.Task.Run(() =>
            {
                // Runs on a thread-pool thread; _newVersion is passed in, and its _versionName is
                // read once this returns true.
                if (!InstallProcess.PreparInstallInfo(_updateProductId, "", _allOldVersions, _newVersion,true))
                {
                    MessageBox.Show("向服务器请求版本出错！");
                    return false;
                }

                return true;
            });
        }

        private void checkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        public void CheckNewVersion_Silent()
        {
            // Unlike CheckNewVersion, a failed request shows nothing and leaves _bHasNewVersion at
            // its previous value.
            if (!InstallProcess.PreparInstallInfo(_updateProductId, "", _allOldVersions, _newVersion,true)) { 
                return;
            }
            if (InstallProcess.CompareVersion(_curVersion, _newVersion._versionName) >= 0)
            {
                _bHasNewVersion = false;
                return;
            }
            _bHasNewVersion = true;
        }
    }

}
