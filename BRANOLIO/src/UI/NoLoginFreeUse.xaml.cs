/*
 * Lets a user who has not logged in apply for a free trial by phone number: one button asks the
 * server for an SMS verification code, and the other submits name, phone, company and that code.
 * The server's resend wait is mirrored by a one-second System.Timers.Timer that counts
 * _iLeftSecond down on the code button and re-enables the button at zero. When the application
 * succeeds, the returned account and initial password are stored in public fields and the window
 * closes, so the opener reads _bApplySuccess, _applyAccount and _initPassword after it returns.
 */
using System;
using System.Windows;
using HWCommonTool;
using BRANOLIO.Logic;
using System.Timers;
using BRANOLIO.net.bean;

namespace BRANOLIO.UI
{
    /// <summary>
    /// NoLoginFreeUse.xaml 的交互逻辑
    /// </summary>
    public partial class NoLoginFreeUse : Window
    {
        /// <summary>
        /// Created once in the constructor and started only after the server reports a positive
        /// wait; Window_Closed closes it and sets it to null.
        /// </summary>
        private System.Timers.Timer _timer = null;
        /// <summary>
        /// Seconds left before another code may be requested; set from the server value, then
        /// lowered by one on each timer tick.
        /// </summary>
        private int _iLeftSecond = 0;
        /// <summary>
        /// Results for the window's opener, filled only when the trial application succeeds, just
        /// before Close.
        /// </summary>
        public string _applyAccount = "";
        public string _initPassword = "";
        public bool _bApplySuccess = false;

        public NoLoginFreeUse()
        {
            InitializeComponent();

            _timer = new System.Timers.Timer(1000);
            _timer.AutoReset = true;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so button changes go through Dispatcher.BeginInvoke. With
        /// a wait of 60, successive ticks show 60s down to 1s while the value falls to 0, and the
        /// next tick restores the text, enables the button and stops the timer.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_iLeftSecond <= 0)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    yzmBtn.Content = "获取验证码";
                    yzmBtn.IsEnabled = true;
                }));

                _timer.Stop();
            }
            else
            {
                // Copied to a local because the queued lambda runs later, after the decrement
                // below; reading the field there could show a lower value.
                int iLeftSecond = _iLeftSecond;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    yzmBtn.Content = "获取验证码(" + iLeftSecond.ToString() + "s)";
                    yzmBtn.IsEnabled = false;
                }));

                _iLeftSecond--;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _timer.Close();
            _timer = null;
        }

        //获取验证码
        private void getKeyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the length is checked below, so any 11 characters pass the format test.
            string phone = phoneBox.Text.ToString().Trim();

            //1、判断手机号码格式是否正确
            if (phone.Length != 11)
            {
                MessageBox.Show("手机号码格式不正确！", "提示");
                return;
            }

            //2、判断手机号是否已经注册
            bool? bReged = net.rest.SoftUse4NewUser2ApplyRest.HasRegistered(phone);
            // A null result means the registration query failed, and it is reported as a
            // code-request failure rather than as unregistered.
            if (bReged == null)
            {
                MessageBox.Show("获取验证码失败！", "提示");
                return;
            }
            else if (bReged.Value)
            {
                MessageBox.Show("手机号码已注册，初始密码为手机号后6位，请登录申请试用！", "提示");
                return;
            }

            //3、获取一个可发送验证码的倒计时时间
            int? iSeconds = net.rest.SoftUse4NewUser2ApplyRest.GetSeconds4CanSendNewAuthCode(phone);
            //如果可发送验证码时间>0，则说明在倒计时中，不可发送，不继续执行
            if (iSeconds.HasValue && iSeconds.Value > 0)
            {
                // The server still has a wait running, so no code is sent and the local countdown
                // is resynced to the server's remaining seconds.
                yzmBtn.IsEnabled = false;
                MessageBox.Show("获取验证码失败, 请稍后重试！", "提示");
                _iLeftSecond = iSeconds.Value;
                _timer.Start();
                return;
            }

            //4、发送验证码
            SMSSendResult sendRet = net.rest.SoftUse4NewUser2ApplyRest.SendAuthCode4Apply2Use(phone);
            // Reached when the wait was null or not positive, so a failed wait query still lets
            // the code be sent. A null send result and a result with success false are both
            // failures; only the latter has a server message to show.
            if (sendRet == null)
            {
                MessageBox.Show("获取验证码失败！", "提示");
                return;
            }
            else if (!sendRet.success)
            {
                MessageBox.Show("获取验证码失败：" + sendRet.msg, "提示");
                return;
            }

            //5、再次获取倒计时时间
            //当验证码发后，倒计时
            int? iSeconds2 = net.rest.SoftUse4NewUser2ApplyRest.GetSeconds4CanSendNewAuthCode(phone);
            //如果可发送验证码时间>0，则说明在倒计时中
            if (iSeconds2.HasValue && iSeconds2.Value > 0)
            {
                // The countdown starts from the server's value after sending; if that query
                // returns null or 0, the button stays enabled with no countdown.
                yzmBtn.IsEnabled = false;
                _iLeftSecond = iSeconds2.Value;
                _timer.Start();
            }
        }

        //免费试用
        private void freeUseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Fields are trimmed before the emptiness and length checks, so whitespace-only input
            // counts as empty.
            UserInfo4Apply2TestUse user = new UserInfo4Apply2TestUse();
            user.realName = nameBox.Text.ToString().Trim();
            user.mobile = phoneBox.Text.ToString().Trim();
            user.enterprise = companyBox.Text.ToString().Trim();
            user.authCode = yzmBox.Text.ToString().Trim();

            //1、判断输入信息是否完整
            if (user.realName.Equals("") || user.enterprise.Equals("") || user.mobile.Equals("") || user.authCode.Equals(""))
            {
                MessageBox.Show("请将信息填写完整！", "提示");
                return;
            }

            //2、判断手机号码是否符合格式要求
            if (user.mobile.Length != 11)
            {
                MessageBox.Show("手机号码格式不正确！", "提示");
                return;
            }

            //3、调用接口申请试用
            user.productId = CheckCert4Trans.Instance()._productInfo._iProductId;
            user.computerName = common.util.HWHardwareCodeUtil.getComputerName();
            user.hardwareCode = common.util.HWHardwareCodeUtil.getHardwareCode();
            Result4Apply2TestUse ret = net.rest.SoftUse4NewUser2ApplyRest.Apply2TestUseSoft4UnRegistryUser(user);
            if (ret == null)
            {
                MessageBox.Show("申请试用失败！", "提示");
                return;
            }

            // Success needs the success flag plus a non-empty mobile and pw; a success flag with
            // either one missing takes the failure branch. A server msg, when present, is shown as
            // HTML in place of the fixed message.
            if (ret.success && !string.IsNullOrEmpty(ret.mobile) && !string.IsNullOrEmpty(ret.pw))
            {
                if (!string.IsNullOrEmpty(ret.msg))
                {
                    HtmlWindow winHtml = new HtmlWindow(ret.msg);
                    winHtml.Owner = this;
                    winHtml.ShowDialog();
                }
                else
                {
                    MessageBox.Show("申请试用成功，初始密码为手机号后6位！", "提示");
                }
                _bApplySuccess = true;
                _applyAccount = ret.mobile;
                _initPassword = ret.pw;
                this.Close();
            }
            else
            {
                // The server's faultString is shown as HTML when present; otherwise a fixed
                // failure message appears and the window stays open.
                if (ret.myFault != null && !string.IsNullOrEmpty(ret.myFault.faultString))
                {
                    HtmlWindow winHtml = new HtmlWindow(ret.myFault.faultString);
                    winHtml.Owner = this;
                    winHtml.ShowDialog();
                }
                else
                {
                    MessageBox.Show("申请试用失败！", "提示");
                }
            }
        }
    }
}
