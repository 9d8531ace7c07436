/*
 * Exercises the client library's offline code, sign-in, remembered account, patch and link calls
 * against the StandIn server. StandIn records every request, so tests read back the exact path or
 * body a call sent through LastRequest. The offline-code test rebuilds the signed URL and the code
 * from the sign key the URL carries.
 */
using BRANOLIO.bean;
using BRANOLIO.common.util;
using BRANOLIO.Logic;
using BRANOLIO.net.bean;
using BRANOLIO.net.rest;
using BRANOLIO.net4Push.bean;
using BRANOLIO.net4Push.rest;
using BRANOLIO.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Text;
using System.Threading;
using Xunit;

namespace HWTests
{
    public class BRANOLIOTests
    {
        public BRANOLIOTests()
        {
            // Start has no body; calling it only forces StandIn's static constructor to run, so
            // the server is up and the settings file written before any rest class is used.
            StandIn.Start();
        }

        /// <summary>
        /// The code the phone shows for signKey, made by the rule CheckOfflineCode checks.
        /// </summary>
        private static string MakeOfflineCode(string signKey, char suffix)
        {
            // Each character of the hash string becomes the decimal value of its ASCII byte, so a
            // character '0' adds "48" and 'a' adds "97"; the joined digits form one large number.
            string str = string.Concat(Encoding.ASCII.GetBytes(HWMD5.HashString(suffix + signKey)).Select(b => b.ToString()));
            // Only the last five decimal digits are kept; a remainder such as 123 loses its
            // leading zeros and comes back with three characters.
            string beforeStr = (BigInteger.Parse(str) % 100000).ToString();
            if (beforeStr.Length < 5)
            {
                // Pads from the digit string itself: for a three-character remainder this appends
                // str.Substring(2, 2), giving five characters before the suffix.
                beforeStr += str.Substring(5 - beforeStr.Length, 5 - beforeStr.Length);
            }
            return beforeStr + suffix;
        }

        [Fact]
        public void OfflineCode_GeneratedUrlIsSigned_AndOnlyItsCodePasses()
        {
            CheckCert4Trans cert = CheckCert4Trans.Instance();
            cert.InitLocalProductInfo(2, "3.1.0");
            string passwordMd5 = HWMD5.HashString("123456");
            // Before this test asks for a URL, a six-character code is refused, and an empty phone
            // number gives an empty string rather than a URL.
            Assert.False(cert.CheckOfflineCode("123456"));
            Assert.Equal("", cert.GenOfflineCode("", passwordMd5));

            string url = cert.GenOfflineCode("13800000000", passwordMd5);

            string signKey = url.Substring(url.IndexOf("&x=") + 3, 32);
            string otherParams = "p=2&v=3_1_0&c=" + HWHardwareCodeUtil.getHardwareCode() + "&n=" + CommonTool.UrlEncode(HWHardwareCodeUtil.getComputerName())
                + "&m=13800000000&x=" + signKey + "_" + passwordMd5;
            // The URL ends with an underscore and the hash of the parameters wrapped on both sides
            // by the sign key; x holds the sign key and the password hash joined by an underscore.
            Assert.Equal("http://" + StandIn.Address + "/oa/c?" + otherParams + "_" + HWMD5.HashString(signKey + otherParams + signKey), url);

            string code = MakeOfflineCode(signKey, '7');
            Assert.True(cert.CheckOfflineCode(code));
            // Five digits made for suffix '7' fail with '8', a five-character code fails, and a
            // letter suffix fails, so both the length and the digit-suffix pairing are checked.
            Assert.False(cert.CheckOfflineCode(MakeOfflineCode(signKey, '7').Substring(0, 5) + "8"));
            Assert.False(cert.CheckOfflineCode(code.Substring(1)));
            Assert.False(cert.CheckOfflineCode(code.Substring(0, 5) + "a"));
        }

        [Fact]
        public void LicenceServer_RefusesSignInAndLicences()
        {
            CheckCert4Trans.Instance().InitLocalProductInfo(2, "3.1.0");

            LoginResult result = LoginService.loginWithNoMessage("13800000000", HWMD5.HashString("123456"));

            Assert.False(result.success);
            Assert.NotNull(result.myFault.faultString);
            string body = StandIn.LastRequest("/client/user/login").Body;
            Assert.Contains("\"productId\":2", body);
            Assert.Contains("\"clientVersion\":\"3.1.0\"", body);
            Assert.Contains("\"hardwareCodes\":\"" + HWHardwareCodeUtil.getHardwareCode() + "\"", body);

            SoftInitInfo certs = SoftLicenseRest.GetCerts();
            Assert.Empty(certs.myAvailableLicences);
            Assert.False(certs.status4ApplyTestUse.canApply2TestUse);
            Assert.Null(SoftUserRest.GetUserInfo());
        }

        [Fact]
        public void LoginTool_RemembersTheAccount_ClearKeepsItWithoutPassword()
        {
            string account;
            string passwordMd5;
            bool bRemember;
            LoginTool.RecordAccountInfo("13800000000", "u1", "md5", true);
            LoginTool.GetAccountInfoFromFile(out account, out passwordMd5, out bRemember);
            Assert.Equal(new object[] { "13800000000", "md5", true }, new object[] { account, passwordMd5, bRemember });

            LoginTool.ClearAccountInfoPassword();
            LoginTool.GetAccountInfoFromFile(out account, out passwordMd5, out bRemember);
            Assert.Equal(new object[] { "13800000000", "" }, new object[] { account, passwordMd5 });

            // With remember set to false, the password hash passed in is not kept and reads back
            // empty.
            LoginTool.RecordAccountInfo("13900000000", "u2", "md5", false);
            LoginTool.GetAccountInfoFromFile(out account, out passwordMd5, out bRemember);
            Assert.Equal(new object[] { "13900000000", "", false }, new object[] { account, passwordMd5, bRemember });
        }

        [Fact]
        public void PatchRest_ListsNewerPatches_AndTheirDownloadUrl()
        {
            List<MyPatchInfo> patches = PatchRest.GetMyPatchList(2, "3.1.0", 0, " ");

            // A blank user id is sent as the youke path segment, and the client's patch version
            // goes in the query.
            Assert.NotNull(StandIn.LastRequest("/common/myPatchs/2/youke?clientSoftVersion=3.1.0&clientPatchVersion=0"));
            MyPatchInfo patch = Assert.Single(patches);
            Assert.Empty(PatchRest.GetMyPatchList(2, "3.1.0", patch.patchVersion, "u1"));
            string url = PatchRest.ApplyMyPatchDownURL(patch.key);
            byte[] bytes = new WebClient().DownloadData(url);
            Assert.Equal(patch.fileSize, bytes.Length);
            Assert.Equal(File.ReadAllBytes(Path.Combine(StandIn.DataDir, "2", "patch", patch.filename)), bytes);
        }

        [Fact]
        public void CommonRest_SetsTheLinksFromTheServer()
        {
            Dictionary<string, URLLinkInfo> links = CommonRest.GetClientLinksWithNoLogin();
            Assert.Equal(6, links.Count);

            // The links are fetched on a background thread; the loop waits up to 100 × 50 ms, five
            // seconds, for ChangePw_Link to stop being empty.
            CommonRest.runGetAllLinkUrlThread();
            for (int i = 0; i < 100 && CommonRest.ChangePw_Link == ""; i++)
            {
                Thread.Sleep(50);
            }

            Assert.Equal(new string[] { links["2"].linkTo, links["3"].linkTo, links["4"].linkTo, links["5"].linkTo },
                new string[] { CommonRest.BuySoft_Link, CommonRest.TrailUse_Link, CommonRest.Registry_Link, CommonRest.ChangePw_Link });
        }
    }
}
