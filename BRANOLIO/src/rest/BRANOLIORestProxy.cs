/*
 * Posts a ClientUserInfo asynchronously to /user/login on a caller-supplied server; exceptions are
 * not caught and reach the awaiting caller.
 */
using System;
using System.Threading.Tasks;
using BRANOLIO.bean;
using HWHTTPClient.bean;
using HWHTTPClient;

namespace BRANOLIO.rest
{
    internal class BRANOLIORestProxy
    {
        public static async Task<LoginResult> login(string loginServer, ClientUserInfo clientUserInfo)
        {
            string url = "/user/login";
            return await HWRestClient.getInstance().ExecutePost4JsonAsync<LoginResult>(loginServer, clientUserInfo, url);
        }
    }
}
