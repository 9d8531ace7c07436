/*
 * Shown when the network check fails for an account. Retry closes the window with
 * _bRetryInternetIsOk set once a connection is found, and the offline link hands over to
 * OfflineCheckWindow with a code generated from the account and password hash; the opener reads
 * both public flags afterwards.
 */
using BRANOLIO.Logic;
using System.Windows;
using System.Windows.Input;

namespace BRANOLIO.UI
{
    /// <summary>
    /// OfflineTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OfflineTipWindow : Window
    {
        private string _account = "";
        private string _passwordMd5 = "";

        public bool _bOfflineCheckSuccess = false;
        public bool _bRetryInternetIsOk = false;

        public OfflineTipWindow(string account, string passwordMd5)
        {
            InitializeComponent();
            
            _account = account;
            _passwordMd5 = passwordMd5;
        }

        //重试
        private void retryBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no connection the click does nothing and the window stays open.
            if (HWCommonTool.Internet.InternetConnect.IsInternetConnected())
            {
                _bRetryInternetIsOk = true;
                this.Close();
            }
        }

        //离线授权
        private void lxsy_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This window closes first, so the check window is given this window's owner rather
            // than this window.
            this.Close();

            //生成验证码
            string encryptCode = CheckCert4Trans.Instance().GenOfflineCode(_account, _passwordMd5);

            OfflineCheckWindow win = new OfflineCheckWindow(encryptCode);
            win.Owner = this.Owner;
            win.ShowDialog();
            if (win.DialogResult == true)
            {
                _bOfflineCheckSuccess = true;
            }
        }
    }
}
