/*
 * Fetches patch data from the common server over REST: GetMyPatchList asks for the patches a user
 * may see for a product and client version, and ApplyMyPatchDownURL trades a patch key for a
 * download address. Both fill a URL template's placeholders, send a GET to the address read once
 * at class load, and return null on any exception.
 */
using System;
using System.Collections.Generic;

namespace BRANOLIO.net4Push.rest
{
    public class PatchRest
    {
        /// <summary>
        /// 服务器域名地址
        /// </summary>
        private static String serverCommonDomainName = HWCommonTool.PathTool.HWPathUtility.GetCommonServerDomainAddress();

        /// <summary>
        /// 获取我能看到的补丁列表
        /// </summary>
        /// <returns>我能看到的补丁列表</returns>
        public static List<bean.MyPatchInfo> GetMyPatchList(int productId, string clientSoftVersion, int clientPatchVersion, string userId)
        {
            try
            {
                // A null, empty or whitespace-only userId becomes "youke", so the {userId} path
                // segment is never blank.
                if (userId == null || userId.Trim().Length == 0)
                {
                    userId = "youke";
                }

                string url = "/common/myPatchs/{productId}/{userId}?clientSoftVersion={clientSoftVersion}&clientPatchVersion={clientPatchVersion}";
                // Numbers become strings by concatenating with an empty string, e.g. productId 7
                // fills {productId} with "7".
                HWHTTPClient.bean.Placeholder[] placeholders = new HWHTTPClient.bean.Placeholder[]
                {
                     new HWHTTPClient.bean.Placeholder(){ name="productId",value=productId + ""},
                     new HWHTTPClient.bean.Placeholder(){ name="clientSoftVersion",value=clientSoftVersion},
                     new HWHTTPClient.bean.Placeholder(){ name="clientPatchVersion",value=clientPatchVersion + ""},
                     new HWHTTPClient.bean.Placeholder(){ name="userId",value=userId}
                };
                // The JSON reply is read as a list of MyPatchInfo; request or parsing failures
                // land in the catch below.
                return HWHTTPClient.HWRestClient.getInstance().ExecuteGet4Json<List<bean.MyPatchInfo>>(PatchRest.serverCommonDomainName,
                    url, placeholders);
            }
            catch (Exception e)
            {
                // Errors are swallowed, so callers must check for null instead of catching
                // exceptions.
                return null;
            }
        }


        /// <summary>
        /// 申请PATCH下载地址
        /// </summary>
        /// <param name="key4Patch">兑换CODE</param>
        /// <returns></returns>
        public static String ApplyMyPatchDownURL(String key4Patch)
        {
            try
            {
                string url = "/common/myPatchDownURL?key4Patch={key4Patch}";
                HWHTTPClient.bean.Placeholder[] placeholders = new HWHTTPClient.bean.Placeholder[]
                {
                     new HWHTTPClient.bean.Placeholder(){ name="key4Patch",value=key4Patch}
                };
                // If the reply deserializes to null, reading .str throws and the catch returns
                // null.
                return HWHTTPClient.HWRestClient.getInstance().ExecuteGet4Json<bean.Result4ReturnString>(PatchRest.serverCommonDomainName,
                    url, placeholders).str;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
