/*
 * Wraps two GETs against the configured server domain: /client/ct/init returns a SoftInitInfo, and
 * the bind-URL path returns the str of a Result4ReturnString. Both return null when the call
 * throws.
 */
using HWCommonTool.PathTool;
using HWHTTPClient;
using HWHTTPClient.bean;
using BRANOLIO.net.bean;
using BRANOLIO.net4Push.bean;
using System;

namespace BRANOLIO.net.rest
{
    public class SoftLicenseRest
    {
        private static string serverDomainName = HWPathUtility.GetServerDomainAddress();

        public static SoftInitInfo GetCerts()
        {
            try
            {
                string url = "/client/ct/init";
                return HWRestClient.getInstance().ExecuteGet4Json<SoftInitInfo>(serverDomainName, url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetBindURL()
        {
            try
            {
                string url = "/client/ct/URL4BindSoftUseLicence";
                // A null reply makes .str throw inside the try, so that case also returns null.
                return HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(serverDomainName, url).str;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
