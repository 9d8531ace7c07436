/*
 * Fetches a string-keyed dictionary of client links from the server without login and copies four
 * targets into public static strings. runGetAllLinkUrlThread starts GetLinkInfo on a new thread,
 * which calls GetClientLinksWithNoLogin, fills BuySoft_Link, TrailUse_Link, Registry_Link and
 * ChangePw_Link from a usable reply, then sets _bGetUrlSuccess so later calls start no thread.
 * Until then the link fields keep their initial values, and each call made while the flag is false
 * starts another thread.
 */
using HWCommonTool.PathTool;
using HWHTTPClient;
using HWHTTPClient.bean;
using BRANOLIO.net.bean;
using BRANOLIO.bean;
using System;
using System.Collections.Generic;
using System.Threading;

namespace BRANOLIO.net.rest
{
    public class CommonRest
    {
        public static string BuySoft_Link = "";

        public static string TrailUse_Link = "";

        public static string Registry_Link = "";

        public static string ChangePw_Link = "";

        private static string serverDomainName = HWPathUtility.GetServerDomainAddress();

        private static Thread _myGetLinkThread = null;

        private static bool _bGetUrlSuccess = false;

        public static void runGetAllLinkUrlThread()
        {
            if (!_bGetUrlSuccess)//确保链接地址没有取到
            {
                _myGetLinkThread = new Thread(GetLinkInfo);
                _myGetLinkThread.Start();
            }
        }

        private static void GetLinkInfo()
        {
            Dictionary<string, URLLinkInfo> allLinksInfo = GetClientLinksWithNoLogin();
            if (allLinksInfo != null)
            {
                // Only a reply of exactly six entries is used; a five-entry reply leaves every
                // link and the flag unchanged, so the next runGetAllLinkUrlThread call fetches
                // again.
                if (allLinksInfo.Count == 6)//Count根据传过来的链接个数加；
                {
                    BuySoft_Link = allLinksInfo["2"].linkTo;
                    TrailUse_Link = allLinksInfo["3"].linkTo;
                    Registry_Link = allLinksInfo["4"].linkTo;
                    ChangePw_Link = allLinksInfo["5"].linkTo;
                    _bGetUrlSuccess = true;
                }
            }
        }

        public static Dictionary<string, URLLinkInfo> GetClientLinksWithNoLogin()
        {
            try
            {
                string url = "/client/common/clientLinks4nologin";
                return HWRestClient.getInstance().ExecuteGet4Json<Dictionary<string, URLLinkInfo>>(serverDomainName, url);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
