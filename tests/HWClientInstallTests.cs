/*
 * Drives the installer's argument parsing, its assembly resolver, version comparison, and the
 * install, update and uninstall paths against the StandIn server and the install.ini records. The
 * install test follows the order the installer needs: PreparAllInfos finds the old and new
 * versions, ApplyDownloadUrl fills the download address, DownloadFiles fetches the zip with
 * progress callbacks, and InstallVersions unpacks and records it before the install is reported.
 * Tests take fresh temporary folders so their files can't collide.
 */
using BRANOLIO.common.util;
using HWClientInstall;
using HWClientInstall.api.rest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

namespace HWTests
{
    public class HWClientInstallTests
    {
        public HWClientInstallTests()
        {
            StandIn.Start();
        }

        /// <summary>
        /// install.ini under the common application data folder holds per-product sections such as
        /// Product3; the update test deletes it and the uninstall test reads it.
        /// </summary>
        private static readonly string InstallIniPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install\install.ini";

        private static string NewTempDir()
        {
            // A GUID in N format gives 32 hex digits without hyphens, so each call yields a folder
            // no other test uses.
            string dir = Path.Combine(Path.GetTempPath(), "HWTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void GetExeMode_InstallUpdateUninstall()
        {
            int updateProductId, bSilent, uninstallProductId;
            string curVersion, maxVersionCanUse, hwServer, userid;

            // No arguments at all means a plain install.
            Assert.Equal(InstallProcess.ExeType.eInstall, InstallProcess.GetExeMode(new string[0], out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid));

            // Update arguments are, in order: product id, current version, highest usable version,
            // silent flag, server and user id.
            Assert.Equal(InstallProcess.ExeType.eUpdate, InstallProcess.GetExeMode("update 3 3.0.0 3.1.0 1 127.0.0.1:8090 u1".Split(' '),
                out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid));
            Assert.Equal(new object[] { 3, "3.0.0", "3.1.0", 1, "127.0.0.1:8090", "u1" }, new object[] { updateProductId, curVersion, maxVersionCanUse, bSilent, hwServer, userid });

            // A blank server and user id fall back to a default server name and the youke user.
            InstallProcess.GetExeMode(new string[] { "update", "2", "3.0.0", "3.1.0", "0", "", "" },
                out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid);
            Assert.Equal(new string[] { "common.server.example", "youke" }, new string[] { hwServer, userid });

            Assert.Equal(InstallProcess.ExeType.eUninstall, InstallProcess.GetExeMode("uninstall 5".Split(' '),
                out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid));
            Assert.Equal(5, uninstallProductId);
        }

        /// <summary>
        /// Six update arguments without the user id, a product id that is not a number, product 4,
        /// uninstall of product 6, and uninstall with an extra argument all parse as eOther.
        /// </summary>
        [Theory]
        [InlineData("update 2 3.0.0 3.1.0 0 127.0.0.1:8090")]
        [InlineData("update x 3.0.0 3.1.0 0 127.0.0.1:8090 u1")]
        [InlineData("update 4 3.0.0 3.1.0 0 127.0.0.1:8090 u1")]
        [InlineData("uninstall 6")]
        [InlineData("uninstall 2 3")]
        public void GetExeMode_BadArguments(string args)
        {
            int updateProductId, bSilent, uninstallProductId;
            string curVersion, maxVersionCanUse, hwServer, userid;

            Assert.Equal(InstallProcess.ExeType.eOther, InstallProcess.GetExeMode(args.Split(' '),
                out updateProductId, out curVersion, out maxVersionCanUse, out bSilent, out uninstallProductId, out hwServer, out userid));
        }

        /// <summary>
        /// The exe run alone loads each library it references from its own resources.
        /// </summary>
        [Fact]
        public void AssemblyResolve_LoadsTheEmbeddedLibraries()
        {
            // The resolver is private and static, so it is called through reflection with a null
            // sender and only the requested full name.
            MethodInfo resolve = typeof(Program).GetMethod("CurrentDomain_AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (string name in new string[] { "HWHTTPClient4ZK", "HWCommonTool4ZK", "BRANOLIO4ZK", "RestSharp", "Newtonsoft.Json", "RevitAddInUtility" })
            {
                // The returned assembly must carry the simple name asked for, for each of the six
                // libraries.
                Assembly assembly = (Assembly)resolve.Invoke(null, new object[] { null, new ResolveEventArgs(name + ", Version=1.0.0.0") });
                Assert.Equal(name, assembly.GetName().Name);
            }
        }

        /// <summary>
        /// The steps of DownloadWindow against the stand-in, over an old version that install.ini
        /// names, then the report of RunInstall.
        /// </summary>
        [Fact]
        public void Install_DownloadsUnzipsRecordsAndReports()
        {
            string oldRoot = NewTempDir();
            string destPathDic = NewTempDir();
            NewVersionInfo oldVersion = new NewVersionInfo() { _productName = "建模大师（建筑）", _installDestPath = oldRoot, _versionName = "3.0.0" };
            // Recording 3.0.0 at oldRoot first makes PreparAllInfos list it as the one old version
            // of product 2.
            InstallProcess.AddRegistryInfo(2, oldVersion);
            Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> allInstallInfos = new Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>>();

            Assert.True(InstallProcess.PreparAllInfos(2, "", false, allInstallInfos));
            Assert.True(InstallProcess.ApplyDownloadUrl(allInstallInfos));
            NewVersionInfo newVersion = allInstallInfos[2].Item1;
            Assert.Equal(oldRoot, allInstallInfos[2].Item2.Single()._rootPath);
            ManualResetEventSlim downloaded = new ManualResetEventSlim();
            Assert.True(InstallProcess.DownloadFiles(allInstallInfos.Values.Select(v => v.Item1).ToList(), (size, totalSize, speed, remainTime) =>
            {
                // The event is set once the downloaded size reaches the total, and the test waits
                // up to 30 seconds for it.
                if (size == totalSize)
                {
                    downloaded.Set();
                }
            }).Result);
            Assert.True(downloaded.Wait(30000));
            Assert.True(InstallProcess.InstallVersions(destPathDic, allInstallInfos, true));
            new SoftPublishVersionRestProxy().reportInstallClient(2, newVersion._versionName, HWHardwareCodeUtil.getHardwareCode());

            // The install folder is the product name followed by V and the first two version
            // parts, so 3.1.0 installs under a folder ending in V3.1 inside destPathDic.
            Assert.Equal(Path.Combine(destPathDic, "建模大师（建筑）V3.1"), newVersion._installDestPath);
            Assert.True(File.Exists(Path.Combine(newVersion._installDestPath, "2019", "TransMasterEntry.dll")));
            List<OldVersionInfo> installed = new List<OldVersionInfo>();
            InstallProcess.CheckLocalOldVersion_ByRegistry(2, installed);
            Assert.Equal(new string[] { "3.1.0", newVersion._installDestPath }, new string[] { installed[0]._versionName, installed[0]._rootPath });
            // install.task is stored byte-reversed; reversed back and read as UTF-8 it holds one
            // entry naming oldRoot, ending with $$$.
            byte[] task = File.ReadAllBytes(Path.Combine(newVersion._installDestPath, "install.task"));
            Assert.Equal("删除=" + oldRoot + "$$$", Encoding.UTF8.GetString(task.Reverse().ToArray()));
            Assert.NotNull(StandIn.LastRequest("/common/reportInstallClient/2/3.1.0/" + HWHardwareCodeUtil.getHardwareCode()));
        }

        /// <summary>
        /// A failed download ends DownloadFiles with false; a package that can't be installed
        /// leaves the old version's folder in place and InstallVersions answers false.
        /// </summary>
        [Fact]
        public void Install_FailedDownloadOrPackage_KeepsTheOldVersion()
        {
            NewVersionInfo newVersion = new NewVersionInfo() { _productName = "建模大师（建筑）", _versionName = "3.1.0", _applyFileKey = "2/missing.zip",
                _applyVersionUrl = "http://" + StandIn.Address + "/files/2/missing.zip", _fileSize = 100 };
            // This URL doesn't yield the package, and DownloadFiles finishes with false rather
            // than throwing.
            Assert.False(InstallProcess.DownloadFiles(new List<NewVersionInfo> { newVersion }, (size, totalSize, speed, remainTime) => { }).Result);

            string oldRoot = Path.Combine(NewTempDir(), "建模大师（建筑）V3.0");
            Directory.CreateDirectory(oldRoot);
            // The zip path lies in a fresh folder where no file was written, so unpacking can't
            // succeed.
            newVersion._downloadZipLocalPath = Path.Combine(NewTempDir(), "missing.zip");
            Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> allInstallInfos = new Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>>();
            allInstallInfos.Add(2, new Tuple<NewVersionInfo, List<OldVersionInfo>>(newVersion, new List<OldVersionInfo> { new OldVersionInfo() { _productId = 2, _rootPath = oldRoot } }));

            Assert.False(InstallProcess.InstallVersions(NewTempDir(), allInstallInfos, true));
            // The old version's folder must survive the failed install.
            Assert.True(Directory.Exists(oldRoot));
        }

        /// <summary>
        /// The update check and the install list compare versions part by part.
        /// </summary>
        [Fact]
        public void CompareVersion_ComparesPartsAsNumbers()
        {
            // 3.9.0 ranks below 3.10.0, so parts are compared as numbers, not as text.
            Assert.True(InstallProcess.CompareVersion("3.9.0", "3.10.0") < 0);
            Assert.True(InstallProcess.CompareVersion("10.0.0", "9.1.0") > 0);
            // A missing part counts like zero: 3.1 equals 3.1.0, and an empty string ranks below
            // 1.0.0.
            Assert.Equal(0, InstallProcess.CompareVersion("3.1.0", "3.1"));
            Assert.True(InstallProcess.CompareVersion("", "1.0.0") < 0);
        }

        [Fact]
        public void Update_FindsTheOldVersionFromItsAddinFile_AndTheNewerOnTheServer()
        {
            string oldRoot = NewTempDir();
            string yearDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins\2019";
            Directory.CreateDirectory(yearDir);
            string addinPath = Path.Combine(yearDir, "HWTests.addin");
            // The addin's Assembly path lies in oldRoot\2019, so the old version's root is the
            // folder above the Revit-year folder holding the entry dll.
            File.WriteAllText(addinPath, "<RevitAddIns><AddIn Type=\"Application\"><Assembly>" + Path.Combine(oldRoot, "2019", "TransMasterEntry.dll")
                + "</Assembly><AddInId>DC5DD146-915A-4469-9D92-366994CDBA11</AddInId></AddIn></RevitAddIns>");
            // BigVersion in version.ini at the root becomes the old version's name.
            File.WriteAllText(Path.Combine(oldRoot, "version.ini"), "[VersionInfo]\r\nBigVersion=3.0.0\r\n");
            // With install.ini gone, the old version has to be found through the addin file.
            File.Delete(InstallIniPath);
            List<OldVersionInfo> oldVersions = new List<OldVersionInfo>();
            NewVersionInfo newVersion = new NewVersionInfo();
            try
            {
                Assert.True(InstallProcess.PreparInstallInfo(2, "", oldVersions, newVersion, true));
            }
            finally
            {
                // The addin file is removed even if PreparInstallInfo throws, so a left-over entry
                // can't affect later runs.
                File.Delete(addinPath);
            }

            Assert.Equal(new string[] { "3.0.0", oldRoot }, new string[] { oldVersions.Single()._versionName, oldVersions[0]._rootPath });
            // The server's release gives version 3.1.0, the Revit range 2019 to 2020 and the
            // package key under product 2.
            Assert.Equal(new object[] { "3.1.0", 2019, 2020, "2/3.1.0.zip" },
                new object[] { newVersion._versionName, newVersion._minRevitVersion, newVersion._maxRevitVersion, newVersion._applyFileKey });
        }

        [Fact]
        public void Uninstall_DeleteRegistryInfo_EmptiesTheProductsKeys()
        {
            NewVersionInfo installed = new NewVersionInfo() { _productName = "建模大师（机电）", _installDestPath = NewTempDir(), _versionName = "2.0.0" };
            InstallProcess.AddRegistryInfo(3, installed);
            List<OldVersionInfo> found = new List<OldVersionInfo>();
            InstallProcess.CheckLocalOldVersion_ByRegistry(3, found);
            Assert.Equal(installed._installDestPath, found.Single()._rootPath);

            // Afterwards the registry lookup finds no record for product 3, and InstallLocation in
            // install.ini reads empty.
            InstallProcess.DeleteRegistryInfo(3);

            found.Clear();
            InstallProcess.CheckLocalOldVersion_ByRegistry(3, found);
            Assert.Empty(found);
            Assert.Equal("", IniTool.GetPrivateProfileString("Product3", "InstallLocation", InstallIniPath));
        }
    }
}
