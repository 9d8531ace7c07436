/*
 * Checks the user's login and software licence before the program runs, and builds and verifies
 * offline activation codes. A single shared instance holds the product info, the user's
 * certificate state and the login/logout observers. CheckCert runs a loop: it logs the user in,
 * fetches licences online or falls back to offline mode, and shows dialogs that may log the user
 * out and restart the loop. GenOfflineCode must run before CheckOfflineCode, because both use the
 * same per-call sign key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using HWCommonTool.PathTool;
using BRANOLIO.common.util;
using BRANOLIO.net.bean;
using BRANOLIO.net.rest;
using BRANOLIO.Tool;
using BRANOLIO.UI;
using System.Numerics;
using System.Diagnostics;
using System.Windows.Forms;
using HWCommonTool.Internet;

namespace BRANOLIO.Logic
{
    public class CheckCert4Trans
    {
        /// <summary>
        /// Created lazily on the first Instance() call and reused after that.
        /// </summary>
        private static CheckCert4Trans _instance=null;
      
        /// <summary>
        /// Filled by InitLocalProductInfo; GenOfflineCode and the version check in CheckCert read
        /// its id and version.
        /// </summary>
        public LoginProductInfo _productInfo = new LoginProductInfo();
        /// <summary>
        /// Holds the login status, the user id and the certificate accepted by the last successful
        /// online check.
        /// </summary>
        private UserCertInfo _userCert = new UserCertInfo();
        /// <summary>
        /// Observers are told about login and logout in the order they were registered.
        /// </summary>
        private List<IUserLoginoutEventObserver> _logObservers = new List<IUserLoginoutEventObserver>();
        private CheckCert4Trans()
        {
          
        }
        /// <summary>
        /// Stays empty until GenOfflineCode runs, so CheckOfflineCode rejects every code before
        /// then. Each new GenOfflineCode call replaces the key, so codes built for an earlier key
        /// no longer match.
        /// </summary>
        private string _signKey = "";
        public static CheckCert4Trans Instance()
        {
            if (_instance == null)
            {
                _instance = new CheckCert4Trans();
            }
            return _instance;
        }
       
        //获取登录状态
        public EStatus GetLogStatus()
        {
            return _userCert.LoginStatus();
        }

        //获取在线用户
        public string GetOnlineUserId()
        {
            // Returns a user id only after CheckCert has accepted a certificate for an online
            // login; otherwise the result is an empty string.
            if (_userCert != null && _userCert.LoginStatus() == EStatus.eOnlineLogin && _userCert._onlineCanUseCertInfo!=null)
            {
                return _userCert._userId;
            }
            return "";
        }

        //获取在线用户可以使用的最大版本
        public string GetOnlineMaxVersionCanUse()
        {
            if (_userCert != null && _userCert.LoginStatus() == EStatus.eOnlineLogin && _userCert._onlineCanUseCertInfo != null)
            {
                // When no accepted online certificate exists, the fallback below is "1.0.0".
                return _userCert._onlineCanUseCertInfo.maxVersionCanUse;
            }
            return "1.0.0";
        }

        //添加登录登出事件观察子
        public void RegisterObserver(IUserLoginoutEventObserver obs)
        {
            // Null is ignored. Adding the same observer twice makes it run twice for each event.
            if (obs != null)
            {
                _logObservers.Add(obs);
            }
        }

        //登录时的回调函数
        private void DoWhenLogin()
        {
            foreach (IUserLoginoutEventObserver obs in _logObservers)
            {
                obs.DoWhenLogin();
            }
        }

        //登出时的回调函数
        private void DoWhenLogout()
        {
            foreach (IUserLoginoutEventObserver obs in _logObservers)
            {
                obs.DoWhenLogout();
            }
        }

        //初始化本地产品信息
        public void InitLocalProductInfo(int productId, string curVersion)
        {
            _productInfo._iProductId = productId;
            _productInfo._productVersion = curVersion;
        }

        //生成离线二维码串
        public string GenOfflineCode(string account,string passwordMd5)
        {
            // An empty account or password hash gives an empty string, and the sign key is left
            // unchanged.
            if (string.IsNullOrEmpty(account) || 
                string.IsNullOrEmpty(passwordMd5))
            {
                return "";
            }
            // A fresh random key for this request. CheckOfflineCode later checks the user's code
            // against it.
            _signKey = HWMD5.HashString(Guid.NewGuid().ToString());
            var strProductId = _productInfo._iProductId.ToString();
            var strVersion = _productInfo._productVersion;
            var name = CommonTool.UrlEncode(
                HWHardwareCodeUtil.getComputerName().Trim());
            // The version has its dots replaced, so "2.1.0" becomes "2_1_0". The x field carries
            // the sign key and the password hash joined by an underscore.
            var strOtherParams = "p=" + strProductId +
                            "&v=" + strVersion.Replace('.', '_') +
                            "&c=" + HWHardwareCodeUtil.getHardwareCode() +
                            "&n=" + name +
                            "&m=" + account +
                            "&x=" + _signKey + "_" + passwordMd5;
        
            // The signature wraps the parameter string with the sign key on both sides. It is
            // appended after a final underscore so the request can be checked as a whole.
            var md5 = HWMD5.HashString(_signKey + strOtherParams + _signKey);

            var params1 = strOtherParams + "_" +
                          md5;
            var strHttp = HWPathUtility.GetServerDomainAddress();

            // Adds a scheme when the configured domain has none.
            if (!strHttp.StartsWith("http://"))
            {
                strHttp = "http://" + strHttp;
            }

            var url = strHttp + "/oa/c?"+params1;
            return url;
        }


        //校验离线码
        public bool CheckOfflineCode(string offlineAuthCode)
        {
            try
            {
                if (string.IsNullOrEmpty(_signKey))
                {
                    return false;
                }
                // A valid code has exactly six characters, all ASCII digits.
                if (offlineAuthCode.Length != 6)
                {
                    return false;
                }
                for (int i = 0; i < 6; i++)
                {
                    if (offlineAuthCode[i] < '0' || offlineAuthCode[i] > '9')
                    {
                        return false;
                    }
                }
                //离线码的最后一位
                string suffix = offlineAuthCode.Substring(5);
                //签名串
                string sign = HWMD5.HashString(suffix + _signKey);
                //计算前面的哈希值
                //计算hashcode
                byte[] bytes = Encoding.ASCII.GetBytes(sign);
                string str = "";
                // Each ASCII byte of the hash is written as its decimal value and joined to the
                // rest. For example, bytes 97 and 51 give "9751", so the string grows to about two
                // or three digits per character.
                for (int i = 0; i < bytes.Length; i++)
                {
                    str += Convert.ToString(bytes[i]);
                }
                var bigStr = BigInteger.Parse(str);
                var dividend = new BigInteger(100000);
                // Keeps the last five decimal digits of that number as the expected prefix.
                var curBigStr = bigStr % dividend;
                string beforeStr = curBigStr.ToString();
                var beforeStrLength = beforeStr.Length;
                // The remainder loses any leading zeros, so it can be shorter than five digits.
                // For example, a remainder of 123 has length 3, and two characters of str starting
                // at index 2 are appended.
                if (beforeStrLength < 5)
                {
                    beforeStr += str.Substring(5 - beforeStrLength, 5 - beforeStrLength);
                }
                if ((beforeStr + suffix).Equals(offlineAuthCode))
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any failure, such as a null code, counts as an invalid code.
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the user is logged in online with an accepted licence, or logged
        /// in offline. When bShowUserAuthorize is set, it also shows the licence window so the user
        /// can log out. A logout from any dialog restarts the loop, which opens login again.
        /// </summary>
        public bool CheckCert(bool bShowUserAuthorize=false)
        {
            try
            {
                if (InternetConnect.IsInternetConnected())
                {
                    // Refreshes the linked URLs in the background, and only when a connection
                    // exists.
                    CommonRest.runGetAllLinkUrlThread();
                }
                while (true)
                {
                    //未登录 尝试进入登录界面
                    if (_userCert.LoginStatus() == EStatus.eUnLogin)
                    {
                        // If tryLogin leaves the status unlogged, for example because the user
                        // closed the login window, neither branch below runs and the loop breaks
                        // to return false.
                        tryLogin();
                    }
                    //判断是否有网
                    if (_userCert.LoginStatus() == EStatus.eOnlineLogin)
                    {
                        if (!InternetConnect.IsInternetConnected())//无网
                        {
                            //有可用证书且可用
                            if (_userCert._onlineCanUseCertInfo != null)
                            {
                                // Keeps the user working offline. The next pass takes the offline
                                // branch and returns true.
                                _userCert.SwitchOnline2Offline();
                                continue;
                            }
                            else//没有可用证书或不可用 注销，进入登录界面
                            {
                                // With no accepted certificate, the user is logged out. The next
                                // pass sees an unlogged status and shows login again.
                                _userCert.Logout();
                                DoWhenLogout();
                            }
                            continue;
                        }

                        //后台接口来验证证书
                        SoftInitInfo certInfo = SoftLicenseRest.GetCerts();
                        // Cleared before the request, so a failed or rejected check leaves no
                        // stale certificate behind. GetOnlineUserId then returns an empty string.
                        _userCert._onlineCanUseCertInfo = null;
                        if (certInfo == null)
                        {
                            System.Windows.MessageBox.Show("获取授权失败！");
                            return false;
                        }
                        //判断版本是否可以使用
                        if (!VersionCanBeUsed(_productInfo._productVersion, certInfo.maxVersionCanUse))
                        {
                            var maxVersionTipWindow = new MaxVersionTipWindow(certInfo.maxVersionCanUse);
                            ShowDialogModel(maxVersionTipWindow);
                            //点击退出登录
                            if (maxVersionTipWindow._bLogout)
                            {
                                _userCert.Logout();
                                DoWhenLogout();
                                LoginTool.ClearAccountInfoPassword();
                                continue;
                            }
                            else//点击了不退出登录,说明前端直接退出了
                            {
                                // The user closed the version prompt without logging out, so
                                // startup stops.
                                return false;
                            }

                        }
                        bool haveUseCert=HaveUseCert(certInfo);
                        //需要展示证书或者不能使用让用户通过按钮进入登录窗口
                        if (bShowUserAuthorize || !haveUseCert)
                        {
                            //窗口展示证书信息
                            UserAuthorizeWindow authorizeWindow =
                                new UserAuthorizeWindow(certInfo);
                            ShowDialogModel(authorizeWindow);
                            if (authorizeWindow._bLogout)
                            {
                                _userCert.Logout();
                                DoWhenLogout();
                                LoginTool.ClearAccountInfoPassword();
                                continue;//重新检测是否需要登录
                            }
                        }
                        // A user who stays logged in without a usable licence reaches the final
                        // return false.
                        if (haveUseCert)//有可用证书，程序可以正常启动
                        {
                            _userCert._onlineCanUseCertInfo = certInfo;
                            return true;
                        }
                        //如果证书信息中证书信息为空，则没有可以使用的产品授权
                        return false;
                    }
                    else if (_userCert.LoginStatus() == EStatus.eOfflineLogin)
                    {
                        // Offline login needs no server check. The window is shown only on
                        // request, and the user can log out from it.
                        if (bShowUserAuthorize)
                        {
                            OfflineAuthorizeWindow authorizeWindow = new OfflineAuthorizeWindow();
                            ShowDialogModel(authorizeWindow);
                            //退出登录，清空用户信息，启动登录界面
                            if (authorizeWindow._bLogout)
                            {
                                _userCert.Logout();
                                DoWhenLogout();
                                LoginTool.ClearAccountInfoPassword();
                                continue;
                            }
                        }
                        return true;

                    }
                    break;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }


        //判断是否有可用的授权证书
        private bool HaveUseCert(SoftInitInfo certInfo)
        {
            // A licence counts as usable only when its type is Authorize.
            var licences = certInfo.myAvailableLicences.Where(
                 delegate(MyAvailableLicence licence)
                 {
                     return licence.licenceType == ELicenceType.Authorize;
                 }
                 );
            int count = licences.Count();
            return count>0;
        }

        //以模态对话框的方式弹出窗口
        private bool? ShowDialogModel(Window wpfWindow)
        {
            if (wpfWindow == null)
            {
                return false;
            }

            // Makes the process's main window the owner, so the dialog stays in front of it while
            // it is open.
            var winInterHelper = new WindowInteropHelper(wpfWindow);
            winInterHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
            wpfWindow.ShowDialog();
            // Returns the window's DialogResult, or false when no window is given.
            return wpfWindow.DialogResult;
        }



        //尝试自动登陆
        private void tryLogin()
        {

            string account;
            string password;
            bool bRemember;
            // Reads the remembered account, stored password and remember flag used below.
            LoginTool.GetAccountInfoFromFile(out account, out password, out bRemember);

            //有网才自动登录，没网进入离线状态
            bool bIsInternetConnected = InternetConnect.IsInternetConnected();

            //如果有网才报尝试自动联网,先看记录账号密码是否正确，如果不正确，再进入登录界面
            if (bIsInternetConnected)
            {
                // Automatic login is tried only when online and the user chose to remember
                // non-empty credentials. If it fails, the login window opens.
                if (bRemember && !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
                {
                    //在线进入，优先自动登录
                    var result = LoginService.loginWithNoMessage(account, password);
                    if (result != null && result.success)
                    {
                        _userCert.Login(EStatus.eOnlineLogin, result.userId);
                        DoWhenLogin();
                        return;//在线自动登录成功,可以退出
                    }
                }


            }

            //密码的MD5
            string password4MD5 = "";
            // Offline, the remembered stored password is passed on so an offline login can
            // proceed. Online, the window receives an empty password, so a failed automatic login
            // asks for it again.
            if (!bIsInternetConnected)
            {
                //离线状态传入记住的证书密码
                if (bRemember)
                {
                    password4MD5 = password;
                }
            }

            //手动登陆时,程序进入无网络登录界面或者输入账号密码不正确的输入状态

            NewLoginWindow newLoginWindow = new NewLoginWindow(account, password4MD5, bRemember);
            var winInterHelper = new WindowInteropHelper(newLoginWindow);
            winInterHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
            newLoginWindow.ShowDialog();
            //返回值为DialogResult=true时，表示返回登录成功
            if (newLoginWindow.DialogResult == true)
            {
                
                // An offline login has no server result, so its user id is an empty string.
                var uid = newLoginWindow._bOnlineLogin ? newLoginWindow._loginResult.userId : "";
                _userCert.Login(newLoginWindow._bOnlineLogin ? EStatus.eOnlineLogin : EStatus.eOfflineLogin, 
                    uid);
                DoWhenLogin();
                //记住账号密码，以便下次登录
                LoginTool.RecordAccountInfo(newLoginWindow._account, uid, newLoginWindow._passwordMd5, newLoginWindow._bIsRemember);
            }

        }

        //判断构建证书后，本地版还能否开启
        private bool VersionCanBeUsed(string localVersion, string maxVersionCanUse)
        {
            try
            {
                // Both versions must have exactly three dot-separated numeric parts. Anything
                // else, or a part that cannot be parsed, makes the method return false.
                var localVersions = localVersion.Split('.');
                var maxVersions = maxVersionCanUse.Split('.');
                if (localVersions.Count() != 3 || maxVersions.Count() != 3)
                {
                    return false;
                }
                int local0 = int.Parse(localVersions[0]);
                int local1 = int.Parse(localVersions[1]);
                int local2 = int.Parse(localVersions[2]);
                int max0 = int.Parse(maxVersions[0]);
                int max1 = int.Parse(maxVersions[1]);
                int max2 = int.Parse(maxVersions[2]);
                

                // The parts are compared from left to right, and the first part that differs
                // decides. For example, local "1.2.3" with max "1.3.0" passes because 3 > 2, while
                // local "2.0.0" with max "1.9.9" fails because 1 < 2.
                if (local0 == max0)
                {
                    if (local1 == max1)
                    {
                        if (local2 == max2)
                        {
                            //相同也可以用
                            return true;
                        }
                        //越高的版本不能使用
                        return max2 > local2;
                    }
                    return max1 > local1;
                }
                return max0 > local0;
            
            }
            catch (Exception)
            {
                return false;
            }
            
        }

    }

}
