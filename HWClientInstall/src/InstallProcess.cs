/*
 * Installs, updates and removes a set of Revit add-in products, each keyed by an integer id in
 * ValidProductInfo. GetExeMode first turns the command line into install, update or uninstall
 * mode. PreparAllInfos then fills a shared dictionary from product id to the new version and its
 * list of existing installs. It finds existing installs through install.ini under
 * CommonApplicationData or by scanning Revit .addin manifests, and gets the new package from an
 * embedded resource offline or from the version service. ApplyDownloadUrl prunes that dictionary,
 * DownloadFiles fetches the zips, and InstallVersions extracts each one into a fresh folder before
 * rewriting manifests, INI record, delete task and shortcuts. Most steps catch and log or drop
 * their own exceptions, so one failed step does not stop the rest.
 */
using Autodesk.RevitAddIns;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace HWClientInstall
{
    /// <summary>
    /// Every member is static. Apart from the ValidProductInfo table, the only state read is the
    /// static Program fields for offline mode and the logged-in user.
    /// </summary>
    class InstallProcess
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public enum WhichProduct
        {
            /// <summary>
            /// These numeric values are the keys of ValidProductInfo, the ids taken from the
            /// command line, and the suffix of INI section names such as Product2; 4 is not among
            /// them.
            /// </summary>
            eFamilyLib = 1, //族库大师
            eTransMaster_JZ = 2, //建模大师（建筑）
            eTransMaster_JD = 3, //建模大师（机电）
            eTransMaster_SG = 5, //建模大师（施工）
        }

        /// <summary>
        /// 产品ID，客户端名称
        /// </summary>
        public enum ProductId
        {
            /// <summary>
            /// Carries the same numeric values as WhichProduct, so a cast between the two maps id
            /// to id.
            /// </summary>
            HWTools4Revit = 1,
            CydeTroClient = 2,
            ZenbeNoClient = 3,
            JalneDorClient = 5,
        }

        /// <summary>
        /// Item1 is the display name, used for the install folder prefix, shortcut names and menu
        /// folder names. Item2 is the AddInId GUID, compared case-insensitively against .addin
        /// manifests. Item3 is the entry DLL file name used when an install is rebuilt from
        /// install.ini.
        /// </summary>
        public static Dictionary<int, Tuple<string/*产品名字*/, string/*AddInId*/, string/*entryFileName*/>> ValidProductInfo = new Dictionary<int, Tuple<string, string, string>>()
        {

           { (int)WhichProduct.eFamilyLib, new Tuple<string, string, string>("族库大师","dc5dd146-915a-4469-9d92-366994cdba98", "HWFamilyLibMaster.dll")},
           { (int)WhichProduct.eTransMaster_JZ, new Tuple<string, string, string>("建模大师（建筑）","dc5dd146-915a-4469-9d92-366994cdba11", "TransMasterEntry.dll")},
           { (int)WhichProduct.eTransMaster_JD, new Tuple<string, string, string>("建模大师（机电）","dc5dd146-915a-4469-9d92-366994cdba61", "TransMasterEntry4E.dll")},
           { (int)WhichProduct.eTransMaster_SG, new Tuple<string, string, string>("建模大师（施工）","dc5dd146-915a-4469-9d92-366994cdba81", "TransMasterEntry4S.dll")},

        };

        /// <summary>
        /// 判断当前主机是否联网
        /// </summary>
        /// <param name="conState"></param>
        /// <param name="reserved"></param>
        /// <returns></returns>
        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(out int conState, int reserved);

        /// <summary>
        /// In offline mode this reports connected without asking Windows, so network checks never
        /// block an embedded-package install. Otherwise it returns the result of the WinINet
        /// InternetGetConnectedState call and ignores the flags it writes to desc.
        /// </summary>
        public static bool IsInternetConnected()
        {
            if (Program._bOfflineInstall) { return true; } 
            int desc = 0;
            if (InstallProcess.InternetGetConnectedState(out desc, 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 用来区分外部输入参数
        /// 1、启动文件の参数为空，说明是用户双击运行安装或者执行启动进程启动
        /// 2、启动文件の参数有7个，产品id新版本可用版本高亮时，为了后台拉起安装进程
        ///     update PID curVersion maxVersionCanUse bSilent hwserver userid
        /// 3、启动文件の参数有2个，卸载指定产品
        ///     uninstall PID
        /// </summary>
        public enum ExeType
        {
            eInstall = 0, //双击安装包，【启动文件】启动，启动进程无参数
            eUpdate, //更新模式，双击其他程序更新，【update  产品ID  当前版本 Revit可用最高版本 是否静默更新 hwserver userid】
            eUninstall, //卸载控制端产品，【uninstall 产品ID】
            eOther, //参数无效无法判断产品ID
        }


        /// <summary>
        /// All out values are reset before parsing, so callers can read them even when the result
        /// is eOther. No arguments, or a first word other than update or uninstall, gives eInstall.
        /// Example: "update 2 3.0.1 2018 1 host u1" returns eUpdate with updateProductId 2,
        /// curVersion 3.0.1, maxVersionCanUse 2018, bSilent 1.
        /// </summary>
        public static ExeType GetExeMode(string[] args, out int updateProductId,out string curVersion,out string maxVersionCanUse, out int bSilent, out int uninstallProductId, out string hwServer, out string userid)
        {
            updateProductId = 0;
            curVersion = "";
            maxVersionCanUse = "";
            uninstallProductId = 0;
            bSilent = 0;

            hwServer = "";
            userid = "";
            if (args.Length < 1) { 
                return ExeType.eInstall; 
            }
            string firstStr = args[0];
            //检查更新模式
            if (firstStr == "update")
            {
                // Update mode needs exactly seven tokens, the word itself plus six values. Six or
                // eight tokens are rejected rather than padded or trimmed.
                if (args.Length != 7)
                { 
                    DebugLog.WriteExceptionLog($"update error: Length");
                    return ExeType.eOther;
                }
                try
                {
                    // A non-numeric id throws here; the catch logs it and returns eOther instead
                    // of letting the exception escape.
                    updateProductId = int.Parse(args[1]);
                }
                catch (Exception ex)
                {
                    string strEx = ex.Message; 
                    DebugLog.WriteExceptionLog($"update error: updateProductId" + strEx);
                    return ExeType.eOther;
                }
                // A parsed id must also be a key of ValidProductInfo, so 4 or 6 is rejected here.
                if (!ValidProductInfo.ContainsKey(updateProductId))
                { 
                    DebugLog.WriteExceptionLog($"update error: updateProductId");
                    return ExeType.eOther;
                }
                curVersion = args[2];
                if (curVersion == "")
                { 
                    DebugLog.WriteExceptionLog($"update error: curVersion"); 
                    return ExeType.eOther;
                }
                maxVersionCanUse = args[3];
                if (maxVersionCanUse == "")
                { 
                    DebugLog.WriteExceptionLog($"update error: maxVersionCanUse"); 
                    return ExeType.eOther;
                }
                // Any integer is accepted and passed on unchanged as the silent flag.
                bSilent = int.Parse(args[4]);

                hwServer = args[5];
                // An empty server or user id is only logged: a fixed default is substituted and
                // the mode stays eUpdate.
                if (hwServer == "")
                { 
                    DebugLog.WriteExceptionLog($"update error: hwServer"); 
                    hwServer = "common.server.example";
                }

                userid = args[6];
                if (userid == "")
                { 
                    DebugLog.WriteExceptionLog($"update error: userid"); 
                    userid = "youke";
                }

                return ExeType.eUpdate;               
            }

            if (firstStr == "uninstall")
            {
                // Uninstall mode needs exactly two tokens: the word and the product id.
                if (args.Length != 2)
                { 
                    DebugLog.WriteExceptionLog($"uninstall error: Length"); 
                    return ExeType.eOther;
                }
                //检查卸载模式
                string pidString = args[1];
                if (string.IsNullOrEmpty(pidString))
                { 
                    DebugLog.WriteExceptionLog($"uninstall error");
                    return ExeType.eOther;
                }
                try
                {
                    // After parsing, the id is checked by numeric range 1 to 5 inclusive, not by
                    // table lookup; anything outside that range gives eOther.
                    uninstallProductId = int.Parse(pidString);                   
                }
                catch (Exception)
                { 
                    DebugLog.WriteExceptionLog($"uninstall error");
                    return ExeType.eOther;
                }
                //注意：新的就别卸载了
                if (uninstallProductId < (int)WhichProduct.eFamilyLib || uninstallProductId > (int)WhichProduct.eTransMaster_SG)
                { 
                    DebugLog.WriteExceptionLog($"uninstall error");
                    return ExeType.eOther;
                }

                return ExeType.eUninstall;
            }

            // Any other first word falls through to a plain install.
            return ExeType.eInstall;
        }


        #region 拉文件流程
        /// <summary>
        /// When bContainOtherProduct is false only iMainProductId is examined; otherwise every id
        /// in ValidProductInfo is. Products whose PreparInstallInfo fails are skipped silently and
        /// the method returns true regardless, so callers judge the outcome by
        /// allInstallInfos.Count. Dictionary.Add throws on a duplicate key, so allInstallInfos has
        /// to start without these ids.
        /// </summary>
        public static bool PreparAllInfos(int iMainProductId, string requestVersion, bool bContainOtherProduct, Dictionary<int, Tuple<NewVersionInfo,List<OldVersionInfo>>> allInstallInfos)
        {

            //循环检查每一个产品是否可更新
            foreach (var pid in ValidProductInfo.Keys)
            {
                //过滤掉不相关的产品
                if (bContainOtherProduct == false && pid != iMainProductId) {continue; }

                // Fresh lists per product keep one product's old installs out of another's entry.
                List<OldVersionInfo> oldVersions = new List<OldVersionInfo>();
                NewVersionInfo newVersion = new NewVersionInfo();
                            
                // bUpdate is false here, so install.ini is consulted first and the manifest scan
                // runs only when the INI has no usable record.
                if (PreparInstallInfo(pid, requestVersion, oldVersions, newVersion, false) == true)
                {
                    // A product enters the dictionary only when a new version is available; having
                    // an old install alone is not enough.
                    allInstallInfos.Add(pid, new Tuple<NewVersionInfo, List<OldVersionInfo>>(newVersion, oldVersions));
                }
                else
                {
                    continue;
                }
            }


            return true;
        }



        /// <summary>
        /// Appends existing installs to oldVersions without clearing it and fills newVersion. The
        /// return value is that of the new-version lookup, so a product with no old install still
        /// succeeds when a package is available. With bUpdate the manifest scan runs first and the
        /// INI record is the fallback; otherwise the order is reversed. Either way, the second
        /// source is read only when the first adds nothing.
        /// </summary>
        public static bool PreparInstallInfo(int iProductId, string requestVersion, List<OldVersionInfo> oldVersions, NewVersionInfo newVersion, bool bUpdate=false)
        {
            if (oldVersions == null)
            { return false; }

            if (ValidProductInfo.ContainsKey(iProductId) == false) { return false; }


            //加载已存在版本确认
            if (bUpdate)
            {
                CheckLocalOldVersion_ByAddinFile(iProductId, oldVersions);
                if (oldVersions.Count < 1)
                {
                    CheckLocalOldVersion_ByRegistry(iProductId, oldVersions);
                }
            }
            else
            {
                CheckLocalOldVersion_ByRegistry(iProductId, oldVersions);
                if (oldVersions.Count < 1)
                {
                    CheckLocalOldVersion_ByAddinFile(iProductId, oldVersions);
                }
            }



            //是否空白程序
            if (Program._bOfflineInstall == true)
            {
                //空白程序，不用询问网络，直接读取本地生成newVersion
                return ApplyForNewVersionFromLocal(iProductId, newVersion);
            }

            //非空白程序，询问网络，接口入参是HWCodeString
            return ApplyForNewVersionFromServer(iProductId, requestVersion, newVersion);

           

        }


        /// <summary>
        /// 用来根据注册表中记录的路径，确认旧版本存在与否
        /// </summary>
        /// <param name="iProductId"></param>
        /// <returns></returns>
        public static void CheckLocalOldVersion_ByRegistry(int iProductId, List<OldVersionInfo> oldVersions)
        {

            // Reads the Product<id> section of install.ini, for example Product3, which
            // AddRegistryInfo writes; the data comes from that INI file, not from the Windows
            // registry. An ids missing from ValidProductInfo throws KeyNotFoundException from the
            // lookup above.
            var tuple = ValidProductInfo[iProductId];
            string productAddInId = tuple.Item2;
            string entryDllName = tuple.Item3;


            //读注册表
            string installDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install";
            // A missing install folder or INI means nothing is recorded, and the list is left
            // unchanged.
            if (!Directory.Exists(installDataPath))
            {
                //注册表已被清除：1、软件被卸载过 2、安装过程中异常
                return;
            }

            string iniPath = System.IO.Path.Combine(installDataPath, "install.ini");
            if (!File.Exists(iniPath))
            {
                return;
            }


            string strProductKey = "Product" + iProductId.ToString();
            string regKey_productName = IniTool.GetPrivateProfileString(strProductKey, "ProductName", iniPath);
            string regKey_productInstalledPath = IniTool.GetPrivateProfileString(strProductKey, "InstallLocation", iniPath);
            string regKey_productVersion = IniTool.GetPrivateProfileString(strProductKey, "ProductVersion", iniPath);
            // All three values must be non-empty. This is how DeleteRegistryInfo's blanked values
            // come to read as "not installed".
            if (!string.IsNullOrEmpty(regKey_productName) && !string.IsNullOrEmpty(regKey_productInstalledPath) && !string.IsNullOrEmpty(regKey_productVersion))
            {
                OldVersionInfo versionInfo = new OldVersionInfo();
                versionInfo._productId = iProductId;
                versionInfo._addInId = ValidProductInfo[iProductId].Item2;
                // The entry path is built under a fixed 2016 subfolder plus the table's DLL name,
                // for example D:\Apps\X\2016\TransMasterEntry.dll, and is not checked for
                // existence. Only _rootPath is used by the start and delete paths.
                versionInfo._entryDllPath = Path.Combine(regKey_productInstalledPath,"2016", entryDllName);
                versionInfo._rootPath = regKey_productInstalledPath;
                versionInfo._versionName = regKey_productVersion;
                oldVersions.Add(versionInfo);
            }

            return;
        }

        /// <summary>
        /// Scans each year subfolder of the Revit Addins folder under CommonApplicationData for
        /// .addin manifests whose AddInId matches the product GUID, ignoring case. Each match
        /// yields an install whose root comes from the manifest's Assembly path and whose version
        /// comes from that root's version.ini. One install is usually registered in several year
        /// folders, so matches are de-duplicated by root. Example: manifests pointing at
        /// X\2016\a.dll and X\2018\a.dll both resolve to root X and add one entry.
        /// </summary>
        public static void CheckLocalOldVersion_ByAddinFile(int iProductId, List<OldVersionInfo> oldVersions)
        {


            string productAddInId = ValidProductInfo[iProductId].Item2;

            //去AddIn里找，【注意：从Addin里去逐个解析，真TM麻烦，难怪Revit启动不少时候要几分钟】
            string addinDicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins\";

            // Directory.GetDirectories throws when the Addins folder is missing;
            // IsHaveAddinDirectory checks for it.
            string[] addinSubDirectorys = Directory.GetDirectories(addinDicPath);
            foreach (var directory in addinSubDirectorys)
            {
                DirectoryInfo dicInfo = new DirectoryInfo(directory);
                var fileInfos = dicInfo.GetFiles("*.addin");
                foreach (var fileInfo in fileInfos)
                {
                    //读取AddInId
                    string addinId = GetAddInAttributeValue(fileInfo.FullName, "AddInId");
                    // GetAddInAttributeValue returns an empty string for unreadable or foreign
                    // manifests, and that never equals a product GUID.
                    if (addinId.ToLower() == productAddInId.ToLower())
                    {
                        //读取Assembly
                        OldVersionInfo versionInfo = new OldVersionInfo();
                        versionInfo._productId = iProductId;
                        versionInfo._addInId = productAddInId;
                        versionInfo._entryDllPath = GetAddInAttributeValue(fileInfo.FullName, "Assembly");
                        versionInfo._rootPath = GetRootPathFromEntryDllPath(versionInfo._entryDllPath);
                        versionInfo._versionName = GetProductVersion(versionInfo._productId, versionInfo._rootPath);

                        //已得到的排除掉[注意：Assembly可存在多个2014-2020]
                        bool bExist = false;
                        foreach (var foundVersion in oldVersions)
                        {
                            // Roots are compared exactly and case-sensitively, and entries already
                            // supplied by the INI lookup take part in the check too.
                            if (foundVersion._rootPath == versionInfo._rootPath)
                            {
                                bExist = true;
                                break;
                            }
                        }

                        if (bExist == false)
                        {
                            oldVersions.Add(versionInfo);
                        }

                    }
                }
            }

        }
        #endregion

        #region 版本获取
        /// <summary>
        /// Returns the BigVersion key from the [VersionInfo] section of version.ini under rootPath.
        /// When that file is absent, a fixed version string per product id is returned instead, so
        /// installs without version.ini still get a version to compare; unknown ids get 1.0.0.
        /// </summary>
        public static string GetProductVersion(int iProductId, string rootPath)
        {
            string versionFilePath = Path.Combine(rootPath, "version.ini");
            if (!File.Exists(versionFilePath))
            {//不存在，遗留版本。兼容老版本
                if (iProductId == (int)WhichProduct.eFamilyLib)
                {//族库大师
                    return "1.2.8";
                }
                else if (iProductId == (int)WhichProduct.eTransMaster_JZ)
                {//建模大师（建筑）
                    return "2.0.0";
                }
                else if (iProductId == (int)WhichProduct.eTransMaster_JD)
                {//翻模大师（机电）
                    return "1.3.0";
                }
                else if (iProductId == (int)WhichProduct.eTransMaster_SG)
                {//建模大师（施工）
                    return "1.0.0";
                }
                else
                {
                    return "1.0.0";
                }
            }

            string version = IniTool.GetPrivateProfileString("VersionInfo", "BigVersion", versionFilePath);
            return version;
        }

        /// <summary>
        /// 比较版本号：按"."逐段比较，数字段按数值比较（3.10.0大于3.9.0），缺少的段按0计
        /// </summary>
        /// <returns>小于0：version1较低；0：相同；大于0：version1较高</returns>
        public static int CompareVersion(string version1, string version2)
        {
            // Example: "3.10" against "3.9.0" compares 3 with 3, then 10 with 9 numerically, and
            // returns a positive value. "2.0" against "2.0.0" pads the missing part with "0" and
            // returns 0. A segment that is not an integer, such as "1b", falls back to a
            // case-insensitive string comparison for that segment only.
            string[] parts1 = version1.Split('.');
            string[] parts2 = version2.Split('.');
            for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
            {
                string part1 = i < parts1.Length ? parts1[i] : "0";
                string part2 = i < parts2.Length ? parts2[i] : "0";
                int num1, num2;
                // The && short-circuits: part2 is parsed only when part1 parsed, and
                // num1.CompareTo(num2) is reached only when both succeed, so num2 is always
                // assigned before use.
                int ret = int.TryParse(part1, out num1) && int.TryParse(part2, out num2) ? num1.CompareTo(num2) : string.Compare(part1, part2, true);
                if (ret != 0) { return ret; }
            }
            return 0;
        }

        /// <summary>
        /// When the DLL's folder name sorts between "2014" and "2030" as text, that folder is
        /// treated as a Revit year and its parent is returned; otherwise the DLL's own folder is
        /// returned. Example: C:\P\X\2018\a.dll gives C:\P\X, and C:\P\X\bin\a.dll gives
        /// C:\P\X\bin.
        /// </summary>
        public static string GetRootPathFromEntryDllPath(string entryDllPath)
        {
            DirectoryInfo diInfo = Directory.GetParent(entryDllPath);
            if (string.Compare(diInfo.Name, "2014") >= 0 && string.Compare(diInfo.Name, "2030") <= 0)
            {//2014~2030
                DirectoryInfo diInfoParent = Directory.GetParent(diInfo.FullName);
                return diInfoParent.FullName;
            }

            return diInfo.FullName;
        }

        #endregion

        #region 解压流程
        /// <summary>
        /// 内部临时包的处理
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static string ExtractZipStreamToTemp(Stream stream, string fileName)
        {
            // Writes an embedded resource stream as-is to a uniquely named .zip in the user's temp
            // folder, for example BuildMaster(AEC)_<guid>.zip, and returns its path; extraction
            // happens later in InstallNewVersion. A null stream, which is what a missing resource
            // produces, returns an empty string. The whole stream is buffered in memory and then
            // rewound to the start.
            if (stream == null) { return ""; }

            byte[] b = new byte[stream.Length];
            stream.Read(b, 0, b.Length);
            stream.Seek(0, SeekOrigin.Begin);

            string newFileName = fileName + "_" + Guid.NewGuid().ToString() + ".zip";
            string tempPath = Path.GetTempPath();
            string newFilePath = Path.Combine(tempPath, newFileName);
            // The writer and stream are closed before returning so the zip can be opened again for
            // extraction.
            var fileStream = new FileStream(newFilePath, FileMode.Create);
            var writer = new BinaryWriter(fileStream);
            writer.Write(b);
            writer.Close();
            fileStream.Close();

            return newFilePath;
        }
        #endregion

        #region 用户本地安装包

        /// <summary>
        /// Offline counterpart of ApplyForNewVersionFromServer. For ids 2, 3 and 5 it writes the
        /// matching embedded zip to temp and sets a fixed version string; for any other id no
        /// package is produced and the method returns false. Download fields are cleared because
        /// nothing is fetched, the zip path is set directly, and the supported Revit years are
        /// fixed at 2014 to 2018. _installDestPath stays empty until InstallNewVersion picks the
        /// folder.
        /// </summary>
        public static bool ApplyForNewVersionFromLocal(int iProductId, NewVersionInfo newVersion)
        {
            if (newVersion == null)
            { return false; }

            string destTempZipPath = "";
            if (iProductId == (int)WhichProduct.eTransMaster_JZ)
            {//建模大师（建筑）
                //临时解压当前Exe资源文件到临时目录
                var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.BuildMaster(AEC).zip");
                newVersion._versionName = "3.0.0";
                destTempZipPath = ExtractZipStreamToTemp(stream, "BuildMaster(AEC)");

            }
            else if (iProductId == (int)WhichProduct.eTransMaster_JD)
            {//建模大师（机电）
                //临时解压当前Exe资源文件到临时目录
                var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.BuildMaster(MEP).zip");
                newVersion._versionName = "2.0.0";
                destTempZipPath = ExtractZipStreamToTemp(stream, "BuildMaster(MEP)");

            }
            else if (iProductId == (int)WhichProduct.eTransMaster_SG)
            {//建模大师（施工）
                //临时解压当前Exe资源文件到临时目录
                var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.BuildMaster(CST).zip");
                newVersion._versionName = "1.0.0";
                destTempZipPath = ExtractZipStreamToTemp(stream, "BuildMaster(CST)");

            }

            // An id without an embedded package, or a resource that is not found, leaves no file
            // behind, so the method stops here with false.
            if (File.Exists(destTempZipPath) == false) { return false; }

            //赋值产品
            newVersion._productName = ValidProductInfo[iProductId].Item1;

            //赋值软件更新信息  (下载地址，下载hash，下载文件大小，描述简述，描述详情)
            newVersion._applyTitle = "";
            newVersion._applyContent = "";
            newVersion._applyFileKey = "";
            newVersion._applyFileHash = "";
            newVersion._applyVersionUrl = "";
            newVersion._fileSize = 0;

            //赋值离线程序的临时压缩文件路径
            newVersion._downloadZipLocalPath = destTempZipPath;

            newVersion._installDestPath = "";

            //赋值支持的Revit版本
            newVersion._minRevitVersion = 2014;
            newVersion._maxRevitVersion = 2018;

            return true;
        }



        #endregion


        #region 软件最新版本信息获取

        /// <summary>
        /// 获取最高版本：成功返回true，失败返回false
        /// </summary>
        /// <param name="iProductId"></param>
        /// <param name="newVersion"></param>
        /// <returns></returns>
        public static bool ApplyForNewVersionFromServer(int iProductId, string requestVersion, NewVersionInfo newVersion)
        {
            // Asks the version service for the newest release of the product for requestVersion
            // and the current user, passing a fixed third argument. Any exception, a null reply,
            // or an empty version, Revit range or file key, or a file size below 1 returns false
            // and can leave newVersion partly filled. The download URL is left empty here;
            // ApplyDownloadUrl later resolves it from _applyFileKey.
            if (newVersion == null)
            { return false; }

          
            HWClientInstall.api.bean.SoftPublishVersionInfo bean = null;
            try
            {
                HWClientInstall.api.rest.SoftPublishVersionRestProxy proxy = new HWClientInstall.api.rest.SoftPublishVersionRestProxy();
                bean = proxy.GetSoftPublishVersion(iProductId, requestVersion, "64", Program._loginUserId);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
                return false;
            }

            if (bean == null ||  bean.version == "" || bean.lowestRevitVersion2Support == "" || bean.highestRevitVersion2Support == "" || bean.fileKey == "" || bean.fileSize < 1)
            {
                return false;
            }

            //赋值产品
            newVersion._productName = ValidProductInfo[iProductId].Item1;


            //赋值软件更新信息  (文件key，文件大小，描述简述，描述详情)
            newVersion._versionName = bean.version;
            newVersion._applyTitle = bean.title;
            newVersion._applyContent = bean.content;
            newVersion._applyVersionUrl = "";



            try
            {
                // Revit years arrive as strings, and a non-integer value fails the whole lookup.
                // These bounds later decide which Addins year folders receive a manifest when the
                // package holds a single entry DLL.
                newVersion._minRevitVersion = int.Parse(bean.lowestRevitVersion2Support);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
                return false;
            }
            try
            {
                newVersion._maxRevitVersion = int.Parse(bean.highestRevitVersion2Support);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
                return false;
            }

            newVersion._applyFileKey = bean.fileKey;
            newVersion._applyFileHash = bean.fileHash;
            newVersion._fileSize = bean.fileSize;
            return true;
        }

        #endregion

        #region 下载下载地址
        /// <summary>
        /// Requests a download URL for every product, then removes the products whose request
        /// failed. Removal happens in a second loop because a Dictionary cannot be modified while
        /// it is being enumerated. The method always returns true, so failures show only as a
        /// smaller dictionary. Example: with ids 2 and 3 present and 3 failing, only 2 remains.
        /// </summary>
        public static bool ApplyDownloadUrl(Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> allInstallInfos)
        {
            //下载文件
            List<int> needRemoveInstall = new List<int>();
            foreach (var pair in allInstallInfos)
            {
                bool bRet = ApplyDownloadUrl(pair.Value.Item1);
                if (bRet == false)
                {//有一个目标文件访问失败，整体就停止
                    needRemoveInstall.Add(pair.Key);
                }
            }

            //如果有一个目标文件访问失败，整体就停止
            foreach (var key in needRemoveInstall)
            {
                allInstallInfos.Remove(key);
            }

            return true;
        }
        #endregion

        #region 下载网络文件
        /// <summary>
        /// The service writes the URL straight into newVersion._applyVersionUrl through the out
        /// argument. A false reply, an empty URL or any exception makes the method return false.
        /// </summary>
        public static bool ApplyDownloadUrl(NewVersionInfo newVersion)
        {
           
            try
            {
                HWClientInstall.api.rest.SoftPublishVersionRestProxy proxy = new HWClientInstall.api.rest.SoftPublishVersionRestProxy();
                bool bRet = proxy.applyDownloadURL4SoftPublishVersion(newVersion._applyFileKey,out newVersion._applyVersionUrl);
                if (bRet != true || newVersion._applyVersionUrl == "") { return false; }

                return true;
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
                return false;
            }
        }
        #endregion


        #region 文件下载
        /// <summary>
        /// 
        /// </summary>
        /// <param name="allInstallInfos"></param>
        /// <param name="action"> 进度报告：1、已下载大小（bytes）2、总大小（bytes）3、下载速度（v/s）4、剩余时间（单位：y/m/d/H/M/s）</param>
        /// <returns>全部文件下载完整返回true，下载失败或取消返回false</returns>
        public static async Task<bool> DownloadFiles(List<NewVersionInfo> allInstallInfos, Action<long,long,string,string> action)
        {
            //总大小
            long allSize = 0;
            // Downloads each package in list order, one at a time, into the temp folder while
            // reporting combined progress across all files. allSize is the sum of the declared
            // sizes, for example 30 MB + 20 MB = 50 MB. The first failure, cancellation or
            // exception returns false at once, and later files are not attempted.
            foreach (var info in allInstallInfos)
            {
                allSize += info._fileSize;
            }


            //跟踪下载大小
            long downSuccessFileSize = 0;

            //下载文件
            foreach (var curInfo in allInstallInfos)
            {
                //临时对象赋值【接口的入参类型要求】
                string newFileName = curInfo._applyFileKey;
                // A file key can contain slashes; replacing them turns a/b/c.zip into a_b_c.zip, a
                // single file name in temp. The path is stored on the info because
                // InstallNewVersion reads the zip from there.
                newFileName = newFileName.Replace('/', '_');
                curInfo._downloadZipLocalPath = Path.Combine(Path.GetTempPath(), newFileName) ;


                var fileInfo = new HWHTTPClient.bean.FileBasicInfo();
                fileInfo.FileHash = curInfo._applyFileHash;
                fileInfo.FileKey = curInfo._applyFileKey;
                fileInfo.Filename = newFileName;
                fileInfo.FileSize = curInfo._fileSize;
                fileInfo.FileUrl = curInfo._applyVersionUrl;
                

                //支持取消的入参
                var cts = new System.Threading.CancellationTokenSource();

                //进度报告
                bool bFileDone = false;
                // Progress<T> invokes this handler through the synchronization context captured
                // when it is constructed, and that is where downSuccessFileSize and bFileDone are
                // changed. The reported count is the bytes of finished files plus the current
                // file's bytes. Example: the first 30 MB file done and the second at 5 MB reports
                // 35 of 50 MB.
                Action<HWHTTPClient.bean.FileDownResult> newAction = null;
                newAction += (fileDownResult) =>
                {
                    long downBytes = 0;//弹窗显示上报进度
                    // Completion is detected by the byte count equalling the declared size.
                    // bFileDone makes repeated final callbacks add the file only once, so the
                    // running total never passes allSize.
                    if (fileDownResult.fileSize4HasDownloaded == curInfo._fileSize)
                    {//下载结束时的这里可能回调多次，大小等于总大小，只计一次
                        if (bFileDone) { return; }
                        bFileDone = true;
                        downSuccessFileSize += fileDownResult.fileSize4HasDownloaded;//单文件下载时，is单文件成功下载的文件大小
                        downBytes = downSuccessFileSize;//故而更改上报进度时，只在已经下载成功的文件大小上加（保证上报的时候不会大于总大小）

                        DebugLog.WriteDebugLog($"进度报告:下载完成");
                    }
                    else
                    {
                        downBytes = downSuccessFileSize + fileDownResult.fileSize4HasDownloaded;
                    }

                    DebugLog.WriteDebugLog(downBytes.ToString() + "/" + allSize.ToString());
                    action(downBytes,allSize,fileDownResult.speed, fileDownResult.remainTime);
                };
                var progress = new Progress<HWHTTPClient.bean.FileDownResult>(newAction);
                

                //弹出框调用下载接口
                try
                {
                    // Each await finishes one file before the next starts. The token source is not
                    // cancelled anywhere in this method, so the cancellation catch only sees
                    // cancellations raised inside the download client.
                    var bRet = await HWHTTPClient.HWFileDownloadClient.getInstance().DownAsync(fileInfo, curInfo._downloadZipLocalPath,progress, cts.Token);
                    if (!bRet) { return false; }
                }
                catch(OperationCanceledException ex)
                {
                    string exMsg = ex.Message;
                    return false;
                }
                catch (Exception ex)
                {
                    DebugLog.WriteExceptionLog(ex.Message);
                    return false;
                }
            }

            return true;
        }
        #endregion


        #region 覆盖下载的包
        /// <summary>
        /// 用新请求到的InstallDestPath+旧的RootPath Overrite安装程序【多线程，备用】
        /// </summary>
        /// <param name="allInstallInfos"></param>
        /// <returns></returns>
        public static Task<bool> InstallVersionsAsync(string destPathDic, Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> allInstallInfos, bool bDeleteOldVersion = true)
        {
            // Runs InstallVersions on a thread-pool thread so a UI caller is not blocked. The same
            // dictionary is read there, so it must stay unchanged until the task completes.
            return Task.Run(() => InstallVersions(destPathDic, allInstallInfos, bDeleteOldVersion));
        }

        /// <summary>
        /// 用新请求到的InstallDestPath+旧的RootPath Overrite安装程序
        /// </summary>
        /// <param name="allInstallInfos"></param>
        /// <returns>每个产品都安装成功时返回true</returns>
        public static bool InstallVersions(string destPathDic, Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> allInstallInfos,bool bDeleteOldVersion=true)
        {
            // Per product, only InstallNewVersion decides success: if it returns false or throws,
            // the product is skipped and its old install is left in place. After that call
            // succeeds, each follow-up step catches and logs its own exception, so a failed
            // shortcut or INI write still counts the product as installed. Returns true only when
            // every entry counted; for example, 2 of 3 gives false.
            int iLastSuccess = 0;
            foreach (var pair in allInstallInfos)
            {
                //下载成功时自动解压
                bool bRet = false;
                try
                {
                    bRet = InstallNewVersion(destPathDic, pair.Value.Item1);
                    if (bRet == false)
                    {//生成了失败报告的，循环下一个产品吧，没法玩了0.0+（源版本保留）
                        continue;
                    }

                }
                catch (Exception ex)
                {
                    string execMsg = ex.Message;
                    DebugLog.WriteExceptionLog(execMsg);
                    continue;
                }

                if (bDeleteOldVersion == true)
                {
                    //新版本安装成功后，试着删除源版本(注意：不管结果，不处理返回值，不影响流程)
                    try
                    {
                        // Old folders are deleted only when Revit is not running. When
                        // AttemptDeleteOld skips them, the install.task file written further down
                        // is what names the old folder.
                        AttemptDeleteOld(pair.Value);
                    }
                    catch (Exception ex)
                    {
                        string execMsg = ex.Message;
                        DebugLog.WriteExceptionLog(execMsg);

                    }
                }



                //清理原来的所有Addin文件
                try
                {
                    // Removes every manifest carrying the product's AddInId in any year folder,
                    // whatever install it points to. This has to run before AddNewAddinFile,
                    // because the new manifests carry the same AddInId and would be deleted too.
                    foreach (var oldVersion in pair.Value.Item2)
                    {
                        DeleteOldAddin(oldVersion._addInId);
                    }
                }
                catch (Exception ex)
                {
                    string execMsg = ex.Message;
                    DebugLog.WriteExceptionLog(execMsg);
                }

                //安装到Addin文件
                try
                {
                    // The return value is ignored, so a package without a usable manifest still
                    // counts as installed.
                    AddNewAddinFile(pair.Value.Item1);
                }
                catch (Exception ex)
                {
                    string execMsg = ex.Message;
                    DebugLog.WriteExceptionLog(execMsg);
                }

                //创建旧版本删除任务文件
                try
                {
                    CreateDeleteTaskFile(pair.Value);
                }
                catch (Exception ex)
                {
                    string execMsg = ex.Message;
                    DebugLog.WriteExceptionLog(execMsg);
                }


                //写入注册表
                try
                {
                    // Records _installDestPath as chosen inside InstallNewVersion, so it must run
                    // after that call.
                    AddRegistryInfo(pair.Key, pair.Value.Item1);
                }
                catch (Exception ex)
                {
                    string execMsg = ex.Message;
                    DebugLog.WriteExceptionLog(execMsg);
                }

                try
                {
                    CreateDesktopShortCut(pair.Key, pair.Value.Item1);
                    CreateProgramMenu(pair.Key, pair.Value.Item1);
                }
                catch (Exception ex)
                {
                    string execMsg = ex.Message;
                    DebugLog.WriteExceptionLog(execMsg);
                }

                // Reached whenever InstallNewVersion succeeded, whatever the later steps did.
                iLastSuccess++;
                
            }
            return iLastSuccess == allInstallInfos.Count;
        }
        #endregion


        #region 控制端注册表环节
        /// <summary>
        /// Records the product in install.ini under Product&lt;id&gt; with the same three keys
        /// CheckLocalOldVersion_ByRegistry reads back. An existing section is overwritten, so only
        /// the latest install is remembered per product. Any exception is dropped.
        /// </summary>
        public static void AddRegistryInfo(int iProductId,NewVersionInfo newVersionInfo)
        {
            try
            {
                string installDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install";
                if (!Directory.Exists(installDataPath))
                {
                    CreateDirectoryWithFullControl(installDataPath);
                }

                string iniPath = System.IO.Path.Combine(installDataPath, "install.ini");
                // File.Create returns an open stream; closing it at once releases the handle
                // before the INI writes open the file.
                if (!File.Exists(iniPath)) { File.Create(iniPath).Close(); }
                string strProductKey = "Product" + iProductId.ToString();
                IniTool.WritePrivateProfileString(strProductKey, "ProductName", newVersionInfo._productName, iniPath);
                IniTool.WritePrivateProfileString(strProductKey, "InstallLocation", newVersionInfo._installDestPath, iniPath);
                IniTool.WritePrivateProfileString(strProductKey, "ProductVersion", newVersionInfo._versionName, iniPath);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        /// <summary>
        /// Blanks the three keys instead of removing the section. Because
        /// CheckLocalOldVersion_ByRegistry needs all three non-empty, a blanked section reads as
        /// "not installed". Does nothing when the folder or INI is missing.
        /// </summary>
        public static void DeleteRegistryInfo(int iProductId)
        {
            try
            {
                string installDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install";
                if (!Directory.Exists(installDataPath)) { return; }

                string iniPath = System.IO.Path.Combine(installDataPath, "install.ini");
                if (!File.Exists(iniPath)) { return; }
                string strProductKey = "Product" + iProductId.ToString();
                //修改为空字符后，判断读取为空，认为是无效产品。
                IniTool.WritePrivateProfileString(strProductKey, "ProductName", "", iniPath);
                IniTool.WritePrivateProfileString(strProductKey, "InstallLocation", "", iniPath);
                IniTool.WritePrivateProfileString(strProductKey, "ProductVersion", "", iniPath);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }
        #endregion


        #region 创建快捷方式

        /// <summary>
        /// 产品创建桌面快捷方式
        /// </summary>
        /// <param name="iProductId"></param>
        /// <param name="newVersionInfo"></param>
        public static void CreateDesktopShortCut(int iProductId, NewVersionInfo newVersionInfo)
        {
            try
            {
                // Id 1 gets a link with a fixed caption and a web address as target, plus an icon
                // from the install's Image folder. Ids 2, 3 and 5 link to the product's executable
                // in the install folder, are named after the product, and keep the executable's
                // own icon because icoPath stays empty. For any other id all paths stay empty.
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                 
                string linkPath = "";
                string icoPath = "";
                string targetPath = "";

                if (iProductId == (int)WhichProduct.eFamilyLib)
                {
                    linkPath = desktopPath + @"\族库大师（网页端）.lnk";
                    icoPath = Path.Combine(newVersionInfo._installDestPath, "Image", "zuku.ico");
                    targetPath = @"http://www.library.example/";
                }
                else if (iProductId == (int)WhichProduct.eTransMaster_JZ)
                {
                    linkPath = desktopPath + @"\" + newVersionInfo._productName + ".lnk";
                    targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster4JZ.exe");                    
                }
                else if (iProductId == (int)WhichProduct.eTransMaster_JD)
                {
                    linkPath = desktopPath + @"\" + newVersionInfo._productName + ".lnk";
                    targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster4JD.exe");
                }
                else if (iProductId == (int)WhichProduct.eTransMaster_SG)
                {
                    linkPath = desktopPath + @"\" + newVersionInfo._productName + ".lnk";
                    targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster4SG.exe");

                }

                //描述最后保持为程序根目录即可
                string workingDirectory = newVersionInfo._installDestPath;
                CreateShortCut(linkPath, icoPath, targetPath, "", workingDirectory);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
                DebugLog.WriteDebugLog(strEx);
            }
        }

        /// <summary>
        /// 删除产品桌面快捷方式
        /// </summary>
        /// <param name="iProductId"></param>
        public static void DeleteDesktopShortCut(int iProductId)
        {
            // Id 1 returns early because its desktop link has a different file name from the table
            // name used below. Unknown ids throw KeyNotFoundException, which the catch logs.
            if (iProductId == (int)WhichProduct.eFamilyLib)
            {
                return;
            }

            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                string productName = ValidProductInfo[iProductId].Item1;
                string linkPath = desktopPath + @"\" + productName + ".lnk";
 
                if (System.IO.File.Exists(linkPath)) 
                {
                    System.IO.File.Delete(linkPath);
                }

              
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
                DebugLog.WriteDebugLog(strEx);
            }
        }

        /// <summary>
        /// 产品创建程序菜单
        /// </summary>
        /// <param name="iProductId"></param>
        /// <param name="newVersionInfo"></param>
        public static void CreateProgramMenu(int iProductId, NewVersionInfo newVersionInfo)
        {
            try
            {
                // Rebuilds the Start menu folder for the product under a fixed vendor subfolder of
                // Programs. Any existing folder is deleted recursively first, so links from an
                // older version disappear. Ids 2, 3 and 5 get a launcher link. Every product gets
                // an uninstall link that runs this installer's copy in the shared install folder
                // with "uninstall <id>", which GetExeMode parses as eUninstall.
                string workPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                string menuPath = workPath + @"\红瓦科技\" + newVersionInfo._productName;

                if (Directory.Exists(menuPath) == true)
                {
                    Directory.Delete(menuPath, true);
                }
                Directory.CreateDirectory(menuPath);

                //创建应用程序
                if (iProductId == (int)WhichProduct.eTransMaster_JZ  || iProductId == (int)WhichProduct.eTransMaster_JD || iProductId == (int)WhichProduct.eTransMaster_SG)
                {
                    string linkPath = menuPath + "\\" + newVersionInfo._productName + ".lnk";

                    //目标位置
                    string targetPath = "";
                    if (iProductId == (int)WhichProduct.eTransMaster_JZ)
                    {
                        targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster4JZ.exe");
                    }
                    else if (iProductId == (int)WhichProduct.eTransMaster_JD)
                    {
                        targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster4JD.exe");
                    }
                    else if (iProductId == (int)WhichProduct.eTransMaster_SG)
                    {
                        targetPath = Path.Combine(newVersionInfo._installDestPath, "HWBuildingMaster4SG.exe");
                    }
                    //描述最后保持为程序根目录即可
                    string workingDirectory = newVersionInfo._installDestPath;
                    CreateShortCut(linkPath, "", targetPath, "", workingDirectory);
                }



                //创建卸载程序【】
                string uninstallLinkPath = menuPath + "\\卸载.lnk";

                //图标来自Appdata【】
                string  tempPath= Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install";
                string  iconPath = Path.Combine(tempPath, "HWNewUninstall.exe");
                //目标位置【来自Appdata】
                string arguments = "uninstall " + iProductId.ToString();

                //描述最后保持为程序根目录即可
                string uninstallWorkingDirectory = tempPath;

                // iconPath holds the link target, the installer copy placed by
                // CopySelfToAppDirectory. The separate .ico path, copied there by
                // InstallNewVersion, supplies the icon.
                CreateShortCut(uninstallLinkPath, Path.Combine(tempPath, "卸载.ico"), iconPath, arguments, uninstallWorkingDirectory);
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        /// <summary>
        /// 删除产品程序菜单
        /// </summary>
        /// <param name="iProductId"></param>
        public static void DeleteProgramMenu(int iProductId)
        {
            // Builds the folder name from the table. It matches what CreateProgramMenu made
            // because both new-version lookups set _productName from the same table entry.
            try
            {
                //工作路径
                string workPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                string productName = ValidProductInfo[iProductId].Item1;
                string menuPath = workPath + @"\红瓦科技\" + productName;

                if (Directory.Exists(menuPath) == true)
                {
                    Directory.Delete(menuPath, true);
                }


            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="linkPath">快捷方式路径</param>
        /// <param name="icoPath">快捷方式图标路径</param>
        /// <param name="targetPath">指向目标路径</param>
        /// <param name="arguments">快捷方式参数</param>
        /// <param name="workingDirectory">工作目录</param>
        private static void CreateShortCut(string linkPath, string icoPath, string targetPath, string arguments, string workingDirectory)
        {
            // Uses the Windows Script Host COM object. CreateShortcut only builds the link in
            // memory for linkPath, and nothing is written until Save. Exceptions reach the
            // callers, which catch them.
            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(linkPath);

            shortcut.TargetPath = targetPath;
            shortcut.Arguments = arguments;
            shortcut.WorkingDirectory = workingDirectory;
            if (string.IsNullOrEmpty(icoPath) == false)
            {
                shortcut.IconLocation = icoPath;
            }

            // 1 is the normal-window style for the launched target.
            shortcut.WindowStyle = 1;
            shortcut.Save();
        }

        #endregion

        #region 安装VC运行时
        /// <summary>
        /// Runs the bundled VC++ 2013 x64 redistributable from the install's runtime folder with
        /// /q, and only when its Uninstall key is absent under HKLM. It waits in 100 ms steps for
        /// at most 600000 ms (10 × 60 × 1000, ten minutes); after that it returns and leaves the
        /// installer running. All errors are dropped.
        /// </summary>
        static private void InstallVCRuntime2013(NewVersionInfo newVersionInfo)
        {
            try
            {
                string exePath = Path.Combine(newVersionInfo._installDestPath, @"runtime", "vcredist_2013_x64.exe");
                if (File.Exists(exePath))
                {

                    RegistryKey registryHKLM = Microsoft.Win32.Registry.LocalMachine;
                    string subKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1b103cea-f037-4504-81de-956057b442c3}";
                    // OpenSubKey returns null when the key does not exist, and that is the "not
                    // yet installed" signal.
                    RegistryKey applcationKey = registryHKLM.OpenSubKey(subKey);

                    if (applcationKey == null)
                    {
                        //安装
                        var process = System.Diagnostics.Process.Start(exePath, "/q");
                        // Process.Start can return null when no new process is started; in that
                        // case there is nothing to wait for.
                        if (process != null)
                        {
                            int sleepCount = 0;//休眠时间计数
                            while (!process.HasExited)//注意：进程不存在时退出，不会报错，但此方法也会退出循环
                            {
                                System.Threading.Thread.Sleep(100);
                                sleepCount += 100;
                                if (sleepCount > 10 * 60 * 1000)//最长休眠期（10分钟）
                                {
                                    break;
                                }
                            }
                        }



                    }


                }


            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        #endregion

        #region 安装新版本
        /// <summary>
        /// 单个版本安装（注意：必须先拷贝，再注册，否则解压进程会被Revit锁死）
        /// </summary>
        /// <param name="installDicPath">统一的安装目录路径</param>
        /// <param name="newVersionInfo"></param>
        /// <returns></returns>
        public static bool InstallNewVersion(string installDicPath, NewVersionInfo newVersionInfo)
        {

            // Extracts the package into a fresh folder named <product name>V<major.minor> and then
            // installs the bundled runtimes and materials. An existing folder is never reused: if
            // XV3.0 exists, XV3.0_1 is tried, then XV3.0_2, until one is free, so extraction never
            // meets existing files. The chosen path is stored in _installDestPath, which the later
            // steps read: manifests, INI record, shortcuts and delete task. Extraction or
            // icon-copy failures return false; the runtime, browser and material steps handle
            // their own errors.
            if (File.Exists(newVersionInfo._downloadZipLocalPath) == false)
            { return false; }

            if (Directory.Exists(installDicPath) == false)
            {
                CreateDirectoryWithFullControl(installDicPath);
            }

            //修改：为程序创建VBig目录
            string bigVersion = GetBigVersion(newVersionInfo._versionName);
            if (bigVersion == "")
            {
                bigVersion = "Big";
            }
            newVersionInfo._installDestPath = Path.Combine(installDicPath, newVersionInfo._productName + "V" + bigVersion);

            //目录已存在，创建时为目标目录名+"_1"
            int addNum = 1;
            string newPath = newVersionInfo._installDestPath;
            while (Directory.Exists(newPath) == true)
            {
                newPath = newVersionInfo._installDestPath + "_" + addNum.ToString();
                addNum += 1;
            }
            newVersionInfo._installDestPath = newPath;

            //创建目录
            CreateDirectoryWithFullControl(newVersionInfo._installDestPath);

            try
            {
                //解压安装文件
                System.IO.Compression.ZipFile.ExtractToDirectory(newVersionInfo._downloadZipLocalPath, newVersionInfo._installDestPath);

                //拷贝卸载图标到公共安装目录
                string srcIconPath = Path.Combine(newVersionInfo._installDestPath, "Image", "卸载.ico");
                // The uninstall icon is copied to the shared install folder only once; an existing
                // copy there is kept even when it differs.
                if (File.Exists(srcIconPath))
                {
                    string installDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install";
                    string destIconPath = Path.Combine(installDataPath, "卸载.ico");
                    if (!File.Exists(destIconPath))
                    {
                        if (!Directory.Exists(installDataPath))
                        {
                            CreateDirectoryWithFullControl(installDataPath);
                        }
                        File.Copy(srcIconPath, destIconPath, true);
                    }
                }

                try
                {

                    //拷贝HWBrowser到每一个Rvt版本目录【通用HWBrowser目录 ~ 每个Revit版本目录】
                    string srcHWRootPath = Path.Combine(newVersionInfo._installDestPath, @"common", "HWBrowser");
                    if (Directory.Exists(srcHWRootPath))
                    {
                        // Copies the package's shared HWBrowser folder into each Revit year folder
                        // from 2014 to 2020 that the package contains; years the package lacks are
                        // skipped.
                        for (int i = 2014; i <= 2020; i++)
                        {
                            string destHWRootPath = Path.Combine(newVersionInfo._installDestPath, i.ToString());
                            if (Directory.Exists(destHWRootPath))
                            {
                                CopyDir(srcHWRootPath, destHWRootPath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string strEx = ex.Message;
                }


                //安装公共VC2013运行库（注意：目录是因为Control引用了HWWebView）
                InstallVCRuntime2013(newVersionInfo);

                //安装SQL运行时（注意：目录是因为Control引用了HWWebView）
                InstallSQLSysClrTypes(newVersionInfo);

                //安装ReportViewer运行时（注意：目录是因为Control引用了HWWebView）
                InstallReportViewer2013(newVersionInfo);

                //安装资料库【材质、组件】（注意：无论安装成功还是失败，都不返回，也不影响继续向下安装）
                InstallMaterialLibrary(newVersionInfo);


            }
            catch (Exception ex)
            {
                DebugLog.WriteDebugLog(ex.Message);
                return false;
            }
            return true;

        }


        /// <summary>
        /// Uses the same bounded wait as the VC runtime, but there is no check for an existing
        /// install, so the .msi is launched on every install that bundles it. Process.Start on an
        /// .msi goes through the shell file association, since an .msi is not itself an executable.
        /// </summary>
        static private void InstallSQLSysClrTypes(NewVersionInfo newVersionInfo)
        {
            try
            {
                string exePath = Path.Combine(newVersionInfo._installDestPath, @"runtime", "SQLSysClrTypes.msi");
                if (File.Exists(exePath))
                {
                    //安装
                    var process = System.Diagnostics.Process.Start(exePath, "/q");
                    if (process != null)
                    {
                        int sleepCount = 0;//休眠时间计数
                        while (!process.HasExited)//注意：进程不存在时退出，不会报错，但此方法也会退出循环
                        {
                            System.Threading.Thread.Sleep(100);
                            sleepCount += 100;
                            if (sleepCount > 10 * 60 * 1000)//最长休眠期（10分钟）
                            {
                                break;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        /// <summary>
        /// Identical to InstallSQLSysClrTypes apart from the package name. Each of the three
        /// runtime steps can wait up to ten minutes, so together they can hold up an install for
        /// about thirty minutes.
        /// </summary>
        static private void InstallReportViewer2013(NewVersionInfo newVersionInfo)
        {
            try
            {
                string exePath = Path.Combine(newVersionInfo._installDestPath, @"runtime", "ReportViewer.msi");
                if (File.Exists(exePath))
                {
                    //安装
                    var process = System.Diagnostics.Process.Start(exePath, "/q");
                    if (process != null)
                    {
                        int sleepCount = 0;//休眠时间计数
                        while (!process.HasExited)//注意：进程不存在时退出，不会报错，但此方法也会退出循环
                        {
                            System.Threading.Thread.Sleep(100);
                            sleepCount += 100;
                            if (sleepCount > 10 * 60 * 1000)//最长休眠期（10分钟）
                            {
                                break;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        /// <summary>
        /// 在C盘拷贝材质，给材质面板用
        /// </summary>
        /// <param name="newVersionInfo"></param>
        static private void InstallMaterialLibrary(NewVersionInfo newVersionInfo)
        {
            // Copies the package's MaterialLibrary contents into a fixed Revit shared-materials
            // texture folder, only when both folders exist. The destination is hard-coded to the
            // C: drive under Program Files (x86), so when that folder is absent the step does
            // nothing.
            try
            {
                //把根目录下得MaterialLibrary文件夹及材质球整体拷贝到
                //C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\3\Mats
                string strsrcFile = Path.Combine(newVersionInfo._installDestPath, "MaterialLibrary");
                if (Directory.Exists(strsrcFile))
                {
                    string strDestInstallpath = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\3\Mats\";
                    if (Directory.Exists(strDestInstallpath))
                    {
                        CopyDirectory(strsrcFile, strDestInstallpath);
                    }
                }
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }




        public static void CopyDirectory(string srcPath, string destPath)
        {
            try
            {
                // Copies the top-level files of srcPath into destPath, overwriting files of the
                // same name, and hands each subfolder to CopyDir for a recursive copy. Paths are
                // joined with a backslash, so a destPath that already ends in one gives a doubled
                // separator, which Windows accepts. An exception ends the loop at the failing item
                // and is dropped.
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //获取目录下（不包含子目录）的文件和子目录
                foreach (FileSystemInfo i in fileinfo)
                {
                    if (i is DirectoryInfo)     //判断是否文件夹
                    {
                        if (!Directory.Exists(destPath + @"\" + i.Name))
                        {
                            Directory.CreateDirectory(destPath + @"\" + i.Name);   //目标目录下不存在此文件夹即创建子文件夹
                        }
                        CopyDir(i.FullName, destPath + @"\" + i.Name);    //递归调用复制子文件夹
                    }
                    else
                    {
                        File.Copy(i.FullName, destPath + @"\" + i.Name, true);      //不是文件夹即复制文件，true表示可以覆盖同名文件
                    }
                }


            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }


        public static void CopyDir(string fromDir, string toDir)
        {
            try
            {
                // Mirrors fromDir into toDir recursively: files first, overwriting, then each
                // subfolder through a recursive call. A missing source is a no-op, and missing
                // target folders are created with the extra Users rule. Each level has its own
                // try, so a failure inside one subfolder stops only that subfolder's remaining
                // items, and the parent carries on.
                if (!Directory.Exists(fromDir))
                { return; }


                if (!Directory.Exists(toDir))
                {
                    CreateDirectoryWithFullControl(toDir);
                }

                string[] files = Directory.GetFiles(fromDir);
                foreach (var formFileName in files)
                {
                    string fileName = System.IO.Path.GetFileName(formFileName);
                    string destFileName = Path.Combine(toDir, fileName);
                    File.Copy(formFileName, destFileName, true);
                }
                string[] fromDirs = Directory.GetDirectories(fromDir);
                foreach (var fromDirName in fromDirs)
                {
                    string dirName = System.IO.Path.GetFileName(fromDirName);
                    string destDirName = Path.Combine(toDir, dirName);
                    CopyDir(fromDirName, destDirName);
                }
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }
        }

        /// <summary>
        /// 比如传入3.5.6 取出3.5
        /// </summary>
        /// <param name="strVersion"></param>
        /// <returns></returns>
        static private string GetBigVersion(string strVersion)
        {
            string[] strlist = strVersion.Split('.');
            if (strlist.Length == 3)
            {
                return strlist[0] + "." + strlist[1];
            }

            return "";
        }

        #endregion

        #region 清理原来所有Addin文件
        /// <summary>
        /// 旧版本安装路径联动地清理AddIn Entry文件
        /// </summary>
        /// <param name="productAddinId"></param>
        /// <param name="rootPath"></param>
        public static void DeleteOldAddin(string productAddinId, string rootPath)
        {



            //去AddIn里找，【注意：从Addin里去逐个解析，真TM麻烦，难怪Revit启动不少时候要几分钟】
            string addinDicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins\";

            // Deletes only manifests whose AddInId matches and whose Assembly path contains
            // rootPath, both lower-cased; for example, root d:\apps\x matches
            // d:\apps\x\2018\a.dll. When a delete fails, a message box shows the file path and
            // asks for manual removal as administrator, and the scan continues.
            string[] addinSubDirectorys = Directory.GetDirectories(addinDicPath);
            foreach (var directory in addinSubDirectorys)
            {
                DirectoryInfo dicInfo = new DirectoryInfo(directory);
                var fileInfos = dicInfo.GetFiles("*.addin");
                foreach (var fileInfo in fileInfos)
                {
                    //读取AddInId
                    string addinId = GetAddInAttributeValue(fileInfo.FullName, "AddInId");
                    if (addinId.ToLower() == productAddinId.ToLower())
                    {
                        //读取Assembly
                        string assemblyFullName = GetAddInAttributeValue(fileInfo.FullName, "Assembly").ToLower();
                        if (assemblyFullName.Contains(rootPath.ToLower()))
                        {
                            try
                            {
                                File.Delete(fileInfo.FullName);
                            }
                            catch (Exception ex)
                            {
                                string strex = ex.Message;
                                MessageBox.Show("请以管理员身份，手动删除文件：\r\n" + fileInfo.FullName);
                            }
                        }

                    }
                }


            }
        }


        /// <summary>
        /// 旧版本安装路径联动地清理AddIn Entry文件
        /// </summary>
        /// <param name="productAddinId"></param>
        public static void DeleteOldAddin(string productAddinId)
        {
            //去AddIn里找，【注意：从Addin里去逐个解析，真TM麻烦，难怪Revit启动不少时候要几分钟】
            string addinDicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins\";

            // Removes every manifest with this AddInId in every Revit year folder, whatever
            // install it points to. A failed delete shows the same manual-removal message and the
            // scan continues.
            string[] addinSubDirectorys = System.IO.Directory.GetDirectories(addinDicPath);
            foreach (var directory in addinSubDirectorys)
            {
                DirectoryInfo dicInfo = new DirectoryInfo(directory);
                var fileInfos = dicInfo.GetFiles("*.addin");
                foreach (var fileInfo in fileInfos)
                {
                    //读取AddInId
                    string addinId = GetAddInAttributeValue(fileInfo.FullName, "AddInId");
                    if (addinId.ToLower() == productAddinId.ToLower())
                    {
                        try
                        {
                            File.Delete(fileInfo.FullName);
                        }
                        catch (Exception ex)
                        {
                            string strex = ex.Message;
                            MessageBox.Show("请以管理员身份，手动删除文件：\r\n" + fileInfo.FullName);
                        }
                    }
                }
            }
        }
        #endregion

        #region 安装版本文件
        /// <summary>
        /// 安装到新的Addin目录，之所以不直接安装Addin文件，是因为要便利的区分是否只有1个Assembly
        /// </summary>
        /// <param name="newVersionInfo"></param>
        /// <returns></returns>
        public static bool AddNewAddinFile(NewVersionInfo newVersionInfo)
        {
            //判断是否对应某一个确定的产品【注意：目录是每次生成的，没必要清理】
            DirectoryInfo dicInfo = new DirectoryInfo(newVersionInfo._installDestPath);
            // Uses the first .addin in the install root as a template. Its Assembly element gives
            // the entry DLL name, which is then searched for across the whole install tree. One
            // copy of the DLL serves every Revit year from _minRevitVersion to _maxRevitVersion;
            // with several copies, each one in a year-named folder serves that year. Returns false
            // when no template, entry name or year mapping is found.
            FileInfo[] fileInfos = dicInfo.GetFiles("*.addin");
            if (fileInfos.Length < 1) { return false; }

            string productAddinFilePath = fileInfos[0].FullName;
            string productAddinFileName = Path.GetFileName(productAddinFilePath);


            string entryDllName = GetAddInAttributeValue(productAddinFilePath, "Assembly");
            entryDllName = Path.GetFileName(entryDllName);
            if (entryDllName == "") { return false; }

            //根据新安装的文件，检查具备2014-2020中的哪些子目录【多个 ~ 1个2014 ~多个2020】
            FileInfo[] fileInfos4Entry = dicInfo.GetFiles(entryDllName, SearchOption.AllDirectories);
            if (fileInfos4Entry.Length < 1) { return false; }


            Dictionary<string, string> tempDic = new Dictionary<string, string>();


            //【多个 ~ 1个2014 ~多个2020】
            if (fileInfos4Entry.Length == 1)
            {//公共路径
                // Example: a range of 2014 to 2018 with a single DLL maps the keys 2014, 2015,
                // 2016, 2017 and 2018 to the same path.
                for (int i = newVersionInfo._minRevitVersion; i <= newVersionInfo._maxRevitVersion; i++)
                {
                    var strKey = i.ToString();
                    tempDic.Add(strKey, fileInfos4Entry[0].FullName);
                }

            }
            else
            {//公共路径+年份路径
                foreach (var curInfo in fileInfos4Entry)
                {
                    var curParent = System.IO.Directory.GetParent(curInfo.FullName);
                    // Year folders are recognised by the text range "2014" to "2030", so copies
                    // elsewhere, such as under common, are left out. A year outside the supported
                    // range only triggers a warning box and is still mapped.
                    if (string.Compare(curParent.Name, "2014") >= 0 && string.Compare(curParent.Name, "2030") <= 0 && curParent.Name != "" && curInfo.FullName != "")
                    {
                        tempDic.Add(curParent.Name, curInfo.FullName);

                        //有效性
                        int year = int.Parse(curParent.Name);
                        if (year < newVersionInfo._minRevitVersion || year > newVersionInfo._maxRevitVersion)
                        {
                            MessageBox.Show("升级包版本不匹配");
                        }
                    }
                }
            }
            if (tempDic.Count < 1) { return false; }


            //原来的文件，比如hw.addin
            string originAddinfileName = productAddinFileName;

            //生产商文件夹【Adsk】
            string originAddinProductDicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins\";
            // Only year folders that already exist under Addins receive a manifest; no year folder
            // is created here.
            string[] yearDirs = Directory.GetDirectories(originAddinProductDicPath);
            foreach (var yearPathName in yearDirs)
            {
                //年份文件夹【2014】
                string dirName = System.IO.Path.GetFileName(yearPathName);

                //根据生产商2014文件夹，拷贝文件hw.addin过去，并且替换路径【尽力而为地安装】
                if (tempDic.ContainsKey(dirName))
                {
                    var entryPaths = tempDic[dirName];

                    if (string.IsNullOrEmpty(entryPaths) == false)
                    {
                        // The copy keeps the template's file name, so a later install overwrites
                        // it rather than adding a second manifest.
                        string finalFile = Path.Combine(yearPathName, originAddinfileName);
                        //拷贝
                        File.Copy(productAddinFilePath, finalFile, true);

                        //路径替换
                        bool bRet4SetAddInAttr = SetAddInAttrValue(finalFile, "Assembly", entryPaths);

                        //删除文件
                        if (bRet4SetAddInAttr != true)
                        {
                            // A copy whose Assembly element could not be rewritten would still
                            // carry the template's original value, so it is removed.
                            File.Delete(finalFile);
                        }
                    }
                }
            }
            return true;

        }
        #endregion

        #region Revit环境检查
        /// <summary>
        /// 检查Revit是否安装过
        /// </summary>
        /// <returns></returns>
        public static bool IsInstallRevit()
        {
            // Relies on the Revit add-in utility's list of installed Revit products; an empty list
            // means none.
            var products = RevitProductUtility.GetAllInstalledRevitProducts();
            if (products.Count < 1)
            {//没有安装Revit
                return false;
            }

            return true;
        }

        /// <summary>
        /// The manifest scans call Directory.GetDirectories on this folder, which throws when the
        /// folder is missing, so this is the check to make before them.
        /// </summary>
        public static bool IsHaveAddinDirectory()
        {
            string addinFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins\";
            if (!Directory.Exists(addinFilePath))
            {//Addins目录不存在
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查rvt是否打开着
        /// </summary>
        /// <returns></returns>
        public static bool IsRevitRunning()
        {
            // Compares process names, lower-cased, with "revit"; one matching instance is enough.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process p in processes)
            {
                if (p.ProcessName.ToLower() == "revit")
                {//Revit进程存在
                    return true;
                }

            }
            return false;
        }
        #endregion

        #region 建模大师启停

        public static void TryStartBuildMasterProcess(int? iProductId = null)
        {
            // With no id, looks up INI records in the order 2, 3, 5 and starts the first product
            // found. With id 2, 3 or 5 only that product is looked up, and any other id finds
            // nothing and returns.
            List<OldVersionInfo> oldVersions = new List<OldVersionInfo>();
            //如果没有当前安装实例，则优先级取->建筑>机电>施工 其次择优选择程序处理目标
            if (!iProductId.HasValue)
            {
                CheckLocalOldVersion_ByRegistry((int)WhichProduct.eTransMaster_JZ, oldVersions);
                if (oldVersions.Count < 1)
                {
                    CheckLocalOldVersion_ByRegistry((int)WhichProduct.eTransMaster_JD, oldVersions);
                    if (oldVersions.Count < 1)
                    {
                        CheckLocalOldVersion_ByRegistry((int)WhichProduct.eTransMaster_SG, oldVersions);
                    }
                }
            }
            else if (iProductId.Value == (int)WhichProduct.eTransMaster_JZ || iProductId.Value == (int)WhichProduct.eTransMaster_JD || iProductId.Value == (int)WhichProduct.eTransMaster_SG)
            {
                CheckLocalOldVersion_ByRegistry(iProductId.Value, oldVersions);
            }

            //校验确认安装实例一定存在
            if (oldVersions.Count < 1) { return; }


            //启动确认存在的测试建模大师【每种产品只能启动一个】
            var info = oldVersions[0];

            // The INI lookup adds at most one entry per product, so oldVersions[0] is the only
            // candidate.
            string targetProcess = "";
            if (info._productId == (int)WhichProduct.eTransMaster_JZ)
            {
                targetProcess = "HWBuildingMaster4JZ.exe";
            }
            else if (info._productId == (int)WhichProduct.eTransMaster_JD)
            {
                targetProcess = "HWBuildingMaster4JD.exe";
            }
            else if (info._productId == (int)WhichProduct.eTransMaster_SG)
            {
                targetProcess = "HWBuildingMaster4SG.exe";
            }


            // The executable is taken from the recorded install folder and started only when the
            // file exists there.
            string exePath = System.IO.Path.Combine(info._rootPath, targetProcess);
            if (File.Exists(exePath))
            {
                System.Diagnostics.Process.Start(exePath);
            }
        }

        public static void TryStopBuildMasterProcess(int productId)
        {
            // Kills the first running process whose lower-cased name equals the product's
            // executable name without ".exe"; other instances are left running. For ids other than
            // 2, 3 and 5 the name stays empty.
            string execProcessName = "";
            if (productId == (int)WhichProduct.eTransMaster_JZ)
            {
                execProcessName = "hwbuildingmaster4jz";
            }
            else if (productId == (int)WhichProduct.eTransMaster_JD)
            {
                execProcessName = "hwbuildingmaster4jd";
            }
            else if (productId == (int)WhichProduct.eTransMaster_SG)
            {
                execProcessName = "hwbuildingmaster4sg";
            }




            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (var process in processes)
            {
                if (process.ProcessName.ToLower().Equals(execProcessName))
                {
                    process.Kill();
                    break;
                }
            }
        }

        #endregion


        #region 资料库启停
        public static void TryStopHwExploerProcess()
        {
            // Uses the same single-kill pattern as TryStopBuildMasterProcess, with a fixed helper
            // process name.
            string execProcessName = "hwexploer4zk";

            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (var process in processes)
            {
                if (process.ProcessName.ToLower().Equals(execProcessName))
                {
                    process.Kill();
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// 试着试着删除源版本
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool AttemptDeleteOld(Tuple<NewVersionInfo,List<OldVersionInfo>> info)
        {
            // Returns false without deleting anything while Revit is running. Otherwise it deletes
            // each old root recursively, but only when the path contains one of three product
            // words. Each failed delete is logged, and the return value is true whenever Revit is
            // not running.
            if (IsRevitRunning() == true)
            { return false; }

            //注意：不管结果，不处理返回值，不影响流程
            foreach (var oldVersion in info.Item2)
            {
                //递归删除源目录（这样做，顺带清理了一些用户乱拷贝目录过去的文件：图片）
                string dicpath = oldVersion._rootPath;
                if (dicpath.Contains("建模大师") || dicpath.Contains("翻模大师") || dicpath.Contains("族库大师"))
                {//安全访问:不可乱写的路径，直接出门右拐
                    DirectoryInfo dir = new DirectoryInfo(dicpath);
                    if (dir.Exists)
                    {//直接删除，不处理延时删除注册表
                        try
                        {
                            dir.Delete(true);
                        }
                        catch (Exception ex)
                        {
                            DebugLog.WriteExceptionLog(ex.Message);
                        }
                    }
                }

            }
            return true;
        }

        public static bool CreateDeleteTaskFile(Tuple<NewVersionInfo, List<OldVersionInfo>> info)
        {
           
            // Writes install.task into the new install folder, naming the first old install's root
            // for later removal. Returns false when there is no old install, or when the old root
            // equals the new one ignoring case. Returns true whenever an old install exists, even
            // if its folder is already gone and no file is written.
            string newDicpath = info.Item1._installDestPath;


            //为自动更新的程序创建文件卸载任务【延迟退出后删除目录】
            if (info.Item2.Count > 0)
            {
                //安全访问:不可乱写的路径，直接出门右拐
                var oldVersion = info.Item2[0];
                string oldDicpath = oldVersion._rootPath;
                if (newDicpath.ToLower() == oldDicpath.ToLower())
                { return false; }

                if (Directory.Exists(oldDicpath))
                {
                    //创建删除任务文件
                    string taskFilePath = System.IO.Path.Combine(info.Item1._installDestPath, "install.task");
                    FileStream filestream = new FileStream(taskFilePath, FileMode.Create, FileAccess.Write);

                    //注意：写入字符串反序发送【魔改拉风格】
                    string goWriteString = "删除=" + oldDicpath + "$$$";
                    // The text is UTF-8 encoded and its bytes are written in reverse order, so a
                    // reader has to reverse the bytes again before decoding the text.
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(goWriteString);
                    byte[] reverseSequenceBytes = new byte[bytes.Length];
                    int sequence = 0;
                    for (int i = bytes.Length - 1; i >= 0; i--)
                    {
                        reverseSequenceBytes[sequence++] = bytes[i];
                    }

                    filestream.Write(reverseSequenceBytes, 0, reverseSequenceBytes.Length);
                    filestream.Close();
                }

                return true;
            }

            return false;


        }

        /// <summary>
        /// Reads an element, not an XML attribute: the first element named attrName anywhere in the
        /// document, such as AddInId, and returns its inner text. A missing file, malformed XML or
        /// missing element gives an empty string. With XmlResolver set to null, no external DTDs or
        /// entities are fetched while loading.
        /// </summary>
        public static string GetAddInAttributeValue(string fileFullName, string attrName)
        {
            //判断文件是否存在
            if (!File.Exists(fileFullName))
            { return string.Empty; }

            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(fileFullName);

                //根据 KEY 匹配元素节点
                XmlNode node = xd.SelectSingleNode("//" + attrName);
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }

            return string.Empty;
        }

        /// <summary>
        /// Replaces the inner text of the first matching element and saves over the same file.
        /// Returns true only when that element existed and the save succeeded.
        /// </summary>
        public static bool SetAddInAttrValue(string fileFullName, string attrName, string value)
        {
            //判断文件是否存在
            if (!File.Exists(fileFullName))
            { return false; }


            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(fileFullName);

                //根据 KEY 匹配元素节点
                XmlNode node = xd.SelectSingleNode("//" + attrName);
                if (node != null)
                {
                    node.InnerText = value;
                    xd.Save(fileFullName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                string strEx = ex.Message;
            }

            return false;
        }


        #region 扩展工具
        /// <summary>
        /// Copies the running installer executable into the shared install folder as
        /// HWNewUninstall.exe, overwriting any earlier copy; the uninstall menu links run this
        /// copy. Errors are dropped.
        /// </summary>
        public static void CopySelfToAppDirectory()
        {
            try
            {
                string appDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\HongWaSoft\install";
                if (!Directory.Exists(appDirectory))
                {
                    CreateDirectoryWithFullControl(appDirectory);
                }


                string destFileName = Path.Combine(appDirectory, "HWNewUninstall.exe");


                string exeName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                File.Copy(exeName, destFileName, true);


            }
            catch (Exception ex)
            {
                string ss = ex.Message;
            }
        }

        /// <summary>
        /// Creates the folder along with any missing parents, then adds the Users rule. The rule
        /// grants read and execute, and a failure to set it is ignored.
        /// </summary>
        public static void CreateDirectoryWithFullControl(string dirPath)
        {
            Directory.CreateDirectory(dirPath);
            AddSecurityControll2Folder(dirPath);
        }


        /// <summary>
        /// Merges an allow rule into the folder's existing ACL rather than replacing it. Container
        /// and object inheritance pass the rule on to new files and subfolders. Every exception,
        /// such as lacking the right to change the ACL, is dropped.
        /// </summary>
        public static void AddSecurityControll2Folder(string dirPath)
        {

            try
            {
                DirectoryInfo dicInfo = new DirectoryInfo(dirPath);
                DirectorySecurity dicSecurity = dicInfo.GetAccessControl(AccessControlSections.All);
                InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                FileSystemAccessRule rule = new FileSystemAccessRule("Users", FileSystemRights.ReadAndExecute,
                    inherits, PropagationFlags.None, AccessControlType.Allow);

                bool isModified = false;
                dicSecurity.ModifyAccessRule(AccessControlModification.Add, rule, out isModified);
                dicInfo.SetAccessControl(dicSecurity);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

    }
}
