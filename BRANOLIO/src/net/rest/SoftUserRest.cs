/*
 * Wraps user-account calls against the configured server domain: Signin and Login post their
 * argument as the request body, three GETs fetch a trial-use result, the user's info and a
 * user-center URL, and Logout clears the shared client's cookie container for that domain. The
 * GETs pass only the domain and path, through the same HWRestClient instance whose cookies Logout
 * clears. Every call except Logout returns null when it throws.
 */
using System;
using HWHTTPClient;
using HWHTTPClient.bean;
using HWCommonTool.PathTool;
using BRANOLIO.net.bean;
using BRANOLIO.bean;
using BRANOLIO.net4Push.bean;

namespace BRANOLIO.net.rest
{
    public class SoftUserRest
    {
        private static string serverDomainName = HWPathUtility.GetServerDomainAddress();

        public static SigninResult Signin(ClientLocalInfo clientLocalInfo)
        {
            try
            {
                string url = "/client/user/signin";
                return HWRestClient.getInstance().ExecutePost4Json<SigninResult>(serverDomainName, clientLocalInfo, url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The server's reply, including any myFault, comes back as a LoginResult; null means the
        /// call threw.
        /// </summary>
        public static LoginResult Login(ClientUserInfo clientUserInfo)
        {
            try
            {
                string url = "/client/user/login";
                return HWRestClient.getInstance().ExecutePost4Json<LoginResult>(serverDomainName, clientUserInfo, url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Not wrapped in try, unlike the other calls, so an exception from ClearCookieContainer
        /// reaches the caller.
        /// </summary>
        public static void Logout()
        {
            HWRestClient.getInstance().ClearCookieContainer(serverDomainName);
        }

        public static Result4Apply2TestUse Apply2TestUseSoft4HasRegistryUser()
        {
            try
            {
                string url = "/client/user/apply2TestUseSoft4HasRegistryUser";
                return HWRestClient.getInstance().ExecuteGet4Json<Result4Apply2TestUse>(serverDomainName, url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static User GetUserInfo()
        {
            try
            {
                string url = "/client/user/userInfo";
                return HWRestClient.getInstance().ExecuteGet4Json<User>(serverDomainName, url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetURL4UserCenter()
        {
            try
            {
                string url = "/client/user/url4UserCenter";
                // A null reply makes .str throw inside the try, which also yields null.
                return HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(serverDomainName, url).str;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
