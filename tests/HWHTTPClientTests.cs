/*
 * Checks HWRestClient's request building, JSON posting, per-server cookies and error behaviour,
 * and HWFileDownloadClient's download and cancellation, all against the StandIn server. Each test
 * finds what was sent through StandIn.LastRequest, matched by URL start, and ReportList keeps
 * every progress report so the download test can check the sizes reported.
 */
using BRANOLIO.bean;
using BRANOLIO.net4Push.bean;
using HWHTTPClient;
using HWHTTPClient.bean;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace HWTests
{
    public class HWHTTPClientTests
    {
        public HWHTTPClientTests()
        {
            StandIn.Start();
        }

        /// <summary>
        /// Collects the downloaded size from each progress report in arrival order.
        /// </summary>
        private class ReportList : IProgress<FileDownResult>
        {
            public List<long> Sizes = new List<long>();

            public void Report(FileDownResult value)
            {
                Sizes.Add(value.fileSize4HasDownloaded);
            }
        }

        [Fact]
        public void ExecuteGet4Json_FillsPlaceholdersInPathAndQuery_Escaped()
        {
            // Placeholders are replaced in both path and query, each value percent-encoded: the
            // space becomes %20, the ampersand %26, and non-ASCII characters their UTF-8 bytes.
            List<MyPatchInfo> patches = HWRestClient.getInstance().ExecuteGet4Json<List<MyPatchInfo>>(StandIn.Address,
                "/common/myPatchs/{productId}/{userId}?clientSoftVersion={clientSoftVersion}&clientPatchVersion={clientPatchVersion}",
                new Placeholder() { name = "productId", value = "2" }, new Placeholder() { name = "userId", value = "用户 1" },
                new Placeholder() { name = "clientSoftVersion", value = "3.1.0 beta&x" }, new Placeholder() { name = "clientPatchVersion", value = "0" });

            Assert.Equal(1, patches[0].patchVersion);
            Assert.NotNull(StandIn.LastRequest("/common/myPatchs/2/%E7%94%A8%E6%88%B7%201?clientSoftVersion=3.1.0%20beta%26x&clientPatchVersion=0"));
        }

        [Fact]
        public async Task ExecutePost4JsonAsync_SendsTheBodyAsJson()
        {
            LoginResult result = await HWRestClient.getInstance().ExecutePost4JsonAsync<LoginResult>(StandIn.Address,
                new ClientUserInfo() { account = "13800000000", productId = 3 }, "/client/user/login");

            Assert.False(result.success);
            string body = StandIn.LastRequest("/client/user/login").Body;
            // Properties of ClientUserInfo are sent under their own names in the JSON body.
            Assert.Contains("\"account\":\"13800000000\"", body);
            Assert.Contains("\"productId\":3", body);
        }

        [Fact]
        public void Cookies_KeptPerServerName_DroppedOnClear()
        {
            string server = "http://" + StandIn.Address;
            string otherName = server + "/";
            string url = "/client/common/hasRegistered/13800000000";
            // Clearing first so the first request carries no cookie left by another test.
            HWRestClient.getInstance().ClearCookieContainer(server);

            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(server, url);
            Assert.Null(StandIn.LastRequest(url).Cookie);
            // The first reply sets a SESSION cookie, which the second request to the same server
            // name sends back.
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(server, url);
            Assert.StartsWith("SESSION=", StandIn.LastRequest(url).Cookie);
            // The cookie container is keyed by the exact server string: a trailing slash makes a
            // separate entry with no cookie.
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(otherName, url);
            Assert.Null(StandIn.LastRequest(url).Cookie);

            HWRestClient.getInstance().ClearCookieContainer(server);
            HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(server, url);
            Assert.Null(StandIn.LastRequest(url).Cookie);
        }

        [Fact]
        public void FailedRequest_Throws()
        {
            // A failed request throws out of ExecuteGet4Json instead of returning a default
            // object.
            Assert.ThrowsAny<Exception>(() => HWRestClient.getInstance().ExecuteGet4Json<Result4ReturnString>(StandIn.Address, "/client/user/userInfo"));
        }

        [Fact]
        public async Task DownAsync_WritesTheFile_ReportsFullSizeOnce()
        {
            // The expected size and contents come from the same package file the StandIn server
            // serves from its data folder.
            string packagePath = Path.Combine(StandIn.DataDir, "2", "3.1.0.zip");
            FileBasicInfo fileInfo = new FileBasicInfo();
            fileInfo.FileSize = new FileInfo(packagePath).Length;
            fileInfo.FileUrl = "http://" + StandIn.Address + "/files/2/3.1.0.zip";
            string localPath = Path.GetTempFileName();
            ReportList reports = new ReportList();

            bool bRet = await HWFileDownloadClient.getInstance().DownAsync(fileInfo, localPath, reports, CancellationToken.None);

            Assert.True(bRet);
            Assert.Equal(File.ReadAllBytes(packagePath), File.ReadAllBytes(localPath));
            // Exactly one report equals the full size, and it is the last one; smaller partial
            // sizes may come before it.
            Assert.Single(reports.Sizes, fileInfo.FileSize);
            Assert.Equal(fileInfo.FileSize, reports.Sizes[reports.Sizes.Count - 1]);
        }

        [Fact]
        public async Task DownAsync_Cancelled_Throws()
        {
            FileBasicInfo fileInfo = new FileBasicInfo();
            fileInfo.FileSize = 1;
            fileInfo.FileUrl = "http://" + StandIn.Address + "/files/2/3.1.0.zip";

            // An already cancelled token makes DownAsync throw OperationCanceledException or a
            // subtype.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => HWFileDownloadClient.getInstance().DownAsync(
                fileInfo, Path.GetTempFileName(), new ReportList(), new CancellationToken(true)));
        }
    }
}
