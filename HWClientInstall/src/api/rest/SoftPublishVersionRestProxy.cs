/*
 * Wraps GET calls through HWRestClient to a fixed host. The calls query a product version's
 * publish information, obtain a download URL for a file key, and report installs and updates. Each
 * path template has {name} segments, and a matching Placeholder array supplies their values to the
 * client.
 */
using HWClientInstall.api.bean;
using HWHTTPClient;
using HWHTTPClient.bean;
using System;

namespace HWClientInstall.api.rest
{
    class SoftPublishVersionRestProxy
    {
        /// <summary>
        /// Host used by all four calls. It is public and static, so it can be changed before any
        /// request.
        /// </summary>
        public static String _serverDomainName = "common.vendor.example";

        /// <summary>
        /// Inputs are normalized first. An empty version becomes "0.0.0", which the comment below
        /// treats as the latest version. An empty platform returns null without a request. An empty
        /// user id becomes "youke". Other values are trimmed, so " 2.0.1 " becomes "2.0.1".
        /// </summary>
        public SoftPublishVersionInfo GetSoftPublishVersion(int productId, string version2Get, string winPlatform2Get, string userId)
        {
            if (String.IsNullOrEmpty(version2Get))
            {
                version2Get = "0.0.0";//获取最新版本
            }
            else
            {
                version2Get = version2Get.Trim();
            }
            if (String.IsNullOrEmpty(winPlatform2Get))
            {
                return null;
            }
            else
            {
                winPlatform2Get = winPlatform2Get.Trim();
            }
            if (String.IsNullOrEmpty(userId))
            {
                userId = "youke";
            }
            else
            {
                userId = userId.Trim();
            }
            string path = "/common/softPublishVersion/{productId}/{version2Get}/{winPlatform2Get}/{userId}";
            Placeholder[] placeholderArray = new Placeholder[]{
                new Placeholder{name = "productId", value = productId+""},
                new Placeholder(){name="version2Get", value=version2Get},
                new Placeholder(){name="winPlatform2Get", value=winPlatform2Get},
                new Placeholder(){name="userId", value=userId}
             };
            // The productId placeholder is the integer converted to text, for example 5 gives "5".
            return HWRestClient.getInstance().ExecuteGet4Json<SoftPublishVersionInfo>(_serverDomainName, path, placeholderArray);
        }

        /// <summary>
        /// Returns true and the URL when the response has a non-empty str. Otherwise it returns
        /// false and sets the out value to null.
        /// </summary>
        public bool applyDownloadURL4SoftPublishVersion(string fileKey, out string url4DownloadSoftFile)
        {
            string path = "/common/URL4DownloadSoftPublishVersion?fileKey={fileKey}";
            Placeholder[] placeholderArray = new Placeholder[]{
                new Placeholder{name = "fileKey", value = fileKey}
             };

            var result = HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(_serverDomainName, path, placeholderArray);
            if (result == null || String.IsNullOrEmpty(result.str))
            {
                url4DownloadSoftFile = null;
                return false;
            }
            else
            {
                url4DownloadSoftFile = result.str;
                return true;
            }
        }

        /// <summary>
        /// The response is discarded, so the caller gets no sign of success or failure.
        /// </summary>
        public void reportInstallClient(int productId, string version2Install, string hardwareCode)
        {
            string path = "/common/reportInstallClient/{productId}/{version2Install}/{hardwareCode}";
            Placeholder[] placeholderArray = new Placeholder[]{
                new Placeholder{name = "productId", value = productId+""},
                new Placeholder{name = "version2Install", value = version2Install},
                new Placeholder{name = "hardwareCode", value = hardwareCode}
             };
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(_serverDomainName, path, placeholderArray);
        }

        /// <summary>
        /// Like reportInstallClient, but also sends the user id. Its result is discarded too.
        /// </summary>
        public void reportUpdateClient(int productId, string userId, string version2Update, string hardwareCode)
        {
            string path = "/common/reportUpdateClient/{productId}/{userId}/{version2Update}/{hardwareCode}";
            Placeholder[] placeholderArray = new Placeholder[]{
                new Placeholder{name = "productId", value = productId+""},
                new Placeholder{name = "userId", value = userId},
                new Placeholder{name = "version2Update", value = version2Update},
                new Placeholder{name = "hardwareCode", value = hardwareCode}
             };
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(_serverDomainName, path, placeholderArray);
        }
    }
}
