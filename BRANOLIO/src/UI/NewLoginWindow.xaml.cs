/*
 * Login dialog that takes an account and password, hashes the password with MD5 and signs in
 * through LoginService, falling back to an offline check when there is no network. The caller
 * passes in a remembered account and hash; when a hash is present, the password box is filled with
 * a fixed placeholder, and that hash is reused unless the user types something else. On success it
 * sets DialogResult true and leaves _loginResult, _bOnlineLogin, _account, _passwordMd5 and
 * _bIsRemember for the owner to read. Side links open registration, password-change and free-trial
 * flows.
 */
using System;
using System.Windows;
using System.Windows.Input;
using HWCommonTool.Internet;
using BRANOLIO.common.util;
using BRANOLIO.Logic;
using BRANOLIO.net.bean;
using BRANOLIO.net.rest;
using BRANOLIO.Tool;
using BRANOLIO.bean;

namespace BRANOLIO.UI
{
	/// <summary>
	/// 新版登录界面 20210816
	/// </summary>
	public partial class NewLoginWindow : Window
	{
		/// <summary>
		/// Placeholder put in the password box when a remembered hash was passed in; doLogin
		/// compares the box against it to decide whether to hash again.
		/// </summary>
		private string _recordStaticPassword = "lxdlzy";
		public string _account = "";

		public string _passwordMd5 = "";

		public bool _bIsRemember;

		/// <summary>
		/// Set to false only when the offline path in doLogin succeeds; it is true after an online
		/// login.
		/// </summary>
		public bool _bOnlineLogin = true;

		public LoginResult _loginResult;

		public NewLoginWindow(string account, string passwordMd5, bool bIsRemember)
		{
			InitializeComponent();
			this._account = account;
			this._passwordMd5 = passwordMd5;
			this._bIsRemember = bIsRemember;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			accountBox.Text = _account;
			if (!string.IsNullOrEmpty(_passwordMd5))
			{
				passwordBox.Password = _recordStaticPassword;
			}

			Rememb_cbx.IsChecked = _bIsRemember;
		}

		private void login_Click(object sender, RoutedEventArgs e)
		{
			doLogin();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && passwordBox.IsFocused)
			{
				doLogin();
			}
		}

		private void doLogin()
		{
			_account = accountBox.Text.Trim();
			// An all-space account trims to empty and is rejected, with the box cleared and focus
			// returned to it.
			if (string.IsNullOrEmpty(_account) || string.IsNullOrWhiteSpace(_account))
			{
				MessageBox.Show("请输入手机号码");
				accountBox.Text = "";
				accountBox.Focus();
				return;
			}

			//passwordMd5不为空说明是用户利用记录的密码登录的
			if (!passwordBox.Password.Equals(_recordStaticPassword)
				|| string.IsNullOrEmpty(_passwordMd5))//传入的passwordMd5为空
			{
				// The box is hashed when its text differs from the placeholder or no remembered
				// hash exists; otherwise the remembered hash is sent.
				_passwordMd5 = HWMD5.HashString(passwordBox.Password);
			}

			if (string.IsNullOrEmpty(_passwordMd5) || string.IsNullOrWhiteSpace(_passwordMd5))
			{
				MessageBox.Show("请输入非空格的密码");
				passwordBox.Password = "";
				passwordBox.Focus();
				return;
			}

			_bIsRemember = Rememb_cbx.IsChecked.Value;
			// The button stays disabled while the offline loop and online call run, and is
			// re-enabled on every later exit, including after Close.
			login_btn.IsEnabled = false;
			// Each pass shows OfflineTipWindow; if it reports the network is back, the connection
			// is checked again, otherwise the login completes offline or is abandoned.
			while (!InternetConnect.IsInternetConnected())
			{
				OfflineTipWindow otw = new OfflineTipWindow(this._account, this._passwordMd5);
				otw.Owner = this;
				otw.ShowDialog();
				if (!otw._bRetryInternetIsOk)
				{
					if (otw._bOfflineCheckSuccess)
					{
						// An offline success yields a LoginResult with only success set, and
						// _bOnlineLogin false lets the owner tell it apart.
						this._loginResult = new LoginResult();
						this._loginResult.success = true;
						this._bOnlineLogin = false;
						base.DialogResult = true;
						base.Close();
					}
					login_btn.IsEnabled = true;
					return;
				}
			}
			// A null or unsuccessful result leaves the window open for another attempt.
			this._loginResult = LoginService.login(this._account, this._passwordMd5);
			if (this._loginResult != null && this._loginResult.success)
			{
				this._bOnlineLogin = true;
				base.DialogResult = true;
				base.Close();
			}
			login_btn.IsEnabled = true;
		}


		private void zc_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!InternetConnect.IsInternetConnected())
			{
				MessageBox.Show("未连接网络！");
				return;
			}
			if (!string.IsNullOrEmpty(CommonRest.Registry_Link))
			{
				CommonTool.OpenUrl(CommonRest.Registry_Link);
			}
		}

		private void wjmm_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!InternetConnect.IsInternetConnected())
			{
				MessageBox.Show("未连接网络！");
				return;
			}
			if (!string.IsNullOrEmpty(CommonRest.ChangePw_Link))
			{
				CommonTool.OpenUrl(CommonRest.ChangePw_Link);
			}
		}

		private void mfsy_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!InternetConnect.IsInternetConnected())
			{
				MessageBox.Show("未连接网络！");
				return;
			}
			// HasRegistered gives a nullable bool: null aborts silently, false offers the
			// free-trial application, and true opens the purchase window.
			var cn = SoftUse4NewUser2ApplyRest.HasRegistered(CheckCert4Trans.Instance()._productInfo._iProductId, HWHardwareCodeUtil.getHardwareCode());
			if (cn == null)
			{
				return;
			}
			if (cn == false)
			{
				var win = new NoLoginFreeUse();
				win.Owner = this;
				win.ShowDialog();
				if (win._bApplySuccess)
				{
					this._account = win._applyAccount;
					this._passwordMd5 = win._initPassword;
					// After a successful trial application, the new account and initial password
					// log in directly; on failure a message is shown and the dialog closes without
					// setting DialogResult.
					this._loginResult = LoginService.login(this._account, this._passwordMd5);
					if (this._loginResult != null && this._loginResult.success)
					{
						this._bOnlineLogin = true;
						base.DialogResult = true;
						base.Close();
					}
					else
					{
						MessageBox.Show("登录失败，请重试！","提示");
						base.Close();
					}
				}
			}
			else
			{
				BuyWindow bw = new BuyWindow();
				bw.Owner = this;
				bw.ShowDialog();
			}
		}
	}
}
