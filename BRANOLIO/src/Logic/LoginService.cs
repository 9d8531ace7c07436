using BRANOLIO.bean;
using BRANOLIO.common.util;
using BRANOLIO.net.rest;
using System.Windows;

namespace BRANOLIO.Logic
{
    /// <summary>
    /// 同步登录，经 SoftUserRest.Login：its session cookie then serves GetUserInfo and the trial call.
    /// </summary>
    public class LoginService
    {
        /// <summary>
        /// Shows a message box, so call it on the UI thread. Null means the request failed; success
        /// false means a rejection.
        /// </summary>
        public static LoginResult login(string account, string passwordMd5)
        {
            LoginResult loginResult = loginWithNoMessage(account, passwordMd5);
            if (loginResult == null)
            {
                MessageBox.Show("登录失败！");
            }
            else if (!loginResult.success)
            {
                MessageBox.Show("抱歉，帐号或者密码错误。");
            }
            return loginResult;
        }

        /// <summary>
        /// No UI. Reads product info from CheckCert4Trans, so before InitLocalProductInfo id 0 and
        /// an empty version are sent.
        /// </summary>
        public static LoginResult loginWithNoMessage(string account, string passwordMd5)
        {
            ClientUserInfo cui = new ClientUserInfo();
            cui.account = account;
            cui.password = passwordMd5;
            cui.clientVersion = CheckCert4Trans.Instance()._productInfo._productVersion;
            cui.computerName = HWHardwareCodeUtil.getComputerName();
            cui.hardwareCodes = HWHardwareCodeUtil.getHardwareCode();
            cui.productId = CheckCert4Trans.Instance()._productInfo._iProductId;
            return SoftUserRest.Login(cui);
        }
    }
}
