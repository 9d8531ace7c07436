/*
 * Builds a ClientUserInfo from account, password, host name, hardware codes, client version and
 * product id, and sends it to a login server through BRANOLIORestProxy.login. login takes these
 * settings from a UserLoginWindow, reports failures with message boxes, and on success stores the
 * result on the window and closes it. loginWithNoMessage does the same from plain parameters and
 * returns null on any exception. login4Test sends fixed sample values.
 */
using System;
using BRANOLIO.bean;
using System.Threading.Tasks;
using BRANOLIO.rest;
using System.Net;
using BRANOLIO.common.util;
using System.Windows.Threading;
using System.Windows;

namespace BRANOLIO.service {
	public class UserLoginService {

		public static async Task<LoginResult> login(UserLoginWindow userLoginWindow, String mobile, String password) {
			LoginResult loginResult = null;
			try {
				ClientUserInfo cui = new ClientUserInfo();
				cui.account = mobile;
				cui.password = password;
				cui.clientVersion = userLoginWindow.clientVersion;
				cui.computerName = Dns.GetHostName();
				cui.hardwareCodes = await HWHardwareCodeUtil.getHardwareCodeAsync();
				cui.productId = userLoginWindow.productId;
				loginResult = await BRANOLIORestProxy.login(userLoginWindow.loginServer, cui);
			} catch (Exception e) {
				MessageBox.Show("登录异常！" + e.Message);
				return null;
			}
			// A result with success false shows the wrong-credentials message but is still
			// returned, so callers get the failure object, while a null result returns null after
			// its own message.
			if (loginResult != null && !loginResult.success) {
				MessageBox.Show("抱歉，帐号或者密码错误。");
			} else {
				if(loginResult == null) {
					MessageBox.Show("登录失败！");
					return null;
				}
				// The result is stored before Close so whoever waits on the window can read it.
				userLoginWindow.result4SuccessLogin = loginResult;
				userLoginWindow.Close();
			}
			return loginResult;
		}


		public static async Task<LoginResult> loginWithNoMessage(int productId, String clientVersion, String loginServer, String mobile, String password) {
			LoginResult loginResult = null;
			try {
				ClientUserInfo cui = new ClientUserInfo();
				cui.account = mobile;
				cui.password = password;
				cui.clientVersion = clientVersion;
				cui.computerName = Dns.GetHostName();
				cui.hardwareCodes = await HWHardwareCodeUtil.getHardwareCodeAsync();
				cui.productId = productId;
				loginResult = await BRANOLIORestProxy.login(loginServer, cui);
			} catch (Exception e) {
				string message = e.Message;
			}
			return loginResult;
		}

		public static async void login4Test() {
			string account = "13800000000";
			string password = HWMD5.HashString("PASSWORD_PLACEHOLDER");
			string clientVersion = "1.1.1";
			string computerName = Dns.GetHostName();
			string hardwareCodes = "abc-efg-haha";
			int productId = 1;
			var cui = new ClientUserInfo();
			cui.account = account;
			cui.password = password;
			cui.clientVersion = clientVersion;
			cui.computerName = computerName;
			cui.hardwareCodes = hardwareCodes;
			cui.productId = productId;
			await BRANOLIORestProxy.login("203.0.113.10:8080/sso", cui);
		}

	}
}
