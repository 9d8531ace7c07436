/*
 * Wraps server calls under /client/common: sending a mobile auth code, asking the seconds until
 * another code may be sent, posting a UserInfo4Apply2TestUse, and two registration checks, one by
 * mobile and one by product and hardware code. Each method sends a relative path to the configured
 * domain through the shared HWRestClient instance and returns null when any exception is raised,
 * including one from reading a field of a null reply.
 */
using HWCommonTool.PathTool;
using HWHTTPClient;
using HWHTTPClient.bean;
using BRANOLIO.net.bean;
using System;

namespace BRANOLIO.net.rest
{
    public class SoftUse4NewUser2ApplyRest
    {
        private static string serverDomainName = HWPathUtility.GetServerDomainAddress();

        public static SMSSendResult SendAuthCode4Apply2Use(string mobile)
        {
            try
            {
                // Here {mobile} sits in the query string, while the other calls put it in the
                // path; each pairs it with a Placeholder named mobile.
                string url = "/client/common/sendAuthCode2ApplyTestUse?mobile={mobile}";
                return HWRestClient.getInstance().ExecuteGet4Json<SMSSendResult>(serverDomainName, url,new Placeholder(){name="mobile",value=mobile});
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static int? GetSeconds4CanSendNewAuthCode(string mobile)
        {
            try
            {
                string url = "/client/common/seconds4CanSendNewAuthCode/{mobile}";
                return HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnInt>(serverDomainName, url, new Placeholder() { name = "mobile", value = mobile }).myInt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// userInfo is posted as the request body; the reply comes back as a Result4Apply2TestUse.
        /// </summary>
        public static Result4Apply2TestUse Apply2TestUseSoft4UnRegistryUser(UserInfo4Apply2TestUse userInfo)
        {
            try
            {
                string url = "/client/common/apply2TestUseSoft4UnRegistryUser";
                return HWRestClient.getInstance().ExecutePost4Json<Result4Apply2TestUse>(serverDomainName, userInfo, url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool? HasRegistered(string mobile)
        {
            try
            {
                string url = "/client/common/hasRegistered/{mobile}";
                return HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnBool>(serverDomainName, url, new Placeholder() { name = "mobile", value = mobile }).success;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This overload shares the name but queries /client/common/hasApply2TestUse, with
        /// productId turned into text by concatenation, so 12 becomes "12".
        /// </summary>
        public static bool? HasRegistered(int productId, string hardwareCode)
        {
            try
            {
                string url = "/client/common/hasApply2TestUse/{productId}/{hardwareCode}";
                return HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnBool>(serverDomainName, url, new Placeholder() { name = "productId", value = productId + "" }, new Placeholder() { name = "hardwareCode", value = hardwareCode }).success;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
