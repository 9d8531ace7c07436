/*
 * Entry point of the installer. The static setup hooks assembly resolution to DLLs embedded as
 * resources and logs unhandled exceptions; Main then parses the command line into update, install
 * or uninstall mode and drives a chain of modal windows for that mode. The static fields are state
 * that the windows read and write, above all _allInstallInfos, which maps a product id to its new
 * version and the old versions it replaces. Each flow stops quietly when a window does not return
 * success. Install and update finish by reporting every product left in _allInstallInfos to the
 * server, together with a hardware code.
 */
using HWClientInstall.api.rest;
using BRANOLIO.common.util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

namespace HWClientInstall
{
    class Program
    {
        /// <summary>
        /// Starts as CydeTroClient. InstallSuccessWindow reads it to choose its title, whether to
        /// show the combo box, and which executable to launch.
        /// </summary>
        public static int _mainInstallProductId = (int)InstallProcess.ProductId.CydeTroClient;
        public static string _loginUserId = "";
        public static string _requestVersion = "";
        public static bool _bContainOtherProduct = true;
        public static bool _bOfflineInstall = false;
        /// <summary>
        /// The key is a product id; Item1 is the version to install and Item2 the installed
        /// versions it replaces. RunUpdate adds one entry, RunInstall may remove entries the user
        /// unchecked, and both report every entry left at the end.
        /// </summary>
        public static Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> _allInstallInfos =
            new Dictionary<int, Tuple<NewVersionInfo, List<OldVersionInfo>>>();
        /// <summary>
        /// When true, RunInstall shows SelectPathWindow before downloading and drops the products
        /// left unchecked there.
        /// </summary>
        public static bool _bUserDefineInstall = false;
        /// <summary>
        /// Default destination folder. RunUpdate replaces it with the parent of the old version's
        /// root folder.
        /// </summary>
        public static string _destPathDic = "C:\\alvotor";

        /// <summary>
        /// The static constructor runs before Main, so both handlers are in place before Main first
        /// needs an embedded library.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Only the exception message is logged; the stack trace is dropped, and an exception
        /// object that is not an Exception is not logged at all.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception) DebugLog.WriteExceptionLog(exception.Message);
        }

        /// <summary>
        /// Serves a failed assembly load from a DLL embedded in this executable. The requested name
        /// is matched by substring against a fixed set of libraries, checked in order. The matching
        /// manifest resource is read into a byte array sized from the stream length and loaded from
        /// those bytes. A name matching none returns null, so the runtime reports its usual load
        /// failure.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
           var assemblyName = new AssemblyName(args.Name).FullName;
           if (args.Name.Contains("HWHTTPClient4ZK"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.HWHTTPClient4ZK.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
           }
           else if (args.Name.Contains("HWCommonTool4ZK"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.HWCommonTool4ZK.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
               
           }
           else if (args.Name.Contains("BRANOLIO4ZK"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.BRANOLIO4ZK.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
               
           }else if (args.Name.Contains("RestSharp"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.RestSharp.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
               
           }else if (args.Name.Contains("Newtonsoft.Json"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.Newtonsoft.Json.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
           }
           else if (args.Name.Contains("Qiniu.4.0"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.Qiniu.4.0.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
           }
           else if (args.Name.Contains("log4net"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.log4net.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
           }
           else if (args.Name.Contains("RevitAddInUtility"))
           {
               using (Stream stream = Assembly
                   .GetExecutingAssembly().GetManifestResourceStream("HWClientInstall.resource.RevitAddInUtility.dll"))
               {
                   byte[] assemblyData = new byte[stream.Length];
                   stream.Read(assemblyData, 0, (int)stream.Length);
                   return Assembly.Load(assemblyData);
               }
           }
           
           return null;
        }

        /// <summary>
        /// Collects Item1 of every entry in _allInstallInfos, in the dictionary's enumeration
        /// order. An empty dictionary gives an empty list.
        /// </summary>
        public static List<NewVersionInfo> GetNewVersionInfos()
        {
            List<NewVersionInfo> newVersionInfos = new List<NewVersionInfo>();
            foreach (KeyValuePair<int, Tuple<NewVersionInfo, List<OldVersionInfo>>> item in Program._allInstallInfos)
            {
                newVersionInfos.Add(item.Value.Item1);
            }
            return newVersionInfos;
        }

        [DebuggerNonUserCode]
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                DebugLog.WriteDebugLog("启动");
                // Setting this to null makes WebRequest-based calls connect directly, with no
                // proxy, for the rest of the process.
                System.Net.WebRequest.DefaultWebProxy = null;   // 解除系统代理，提升访问速度
                // This check comes before argument parsing, so on a 32-bit system only this
                // message is shown and no mode runs.
                if (!Environment.Is64BitOperatingSystem)
                {
                    MessageBox.Show("本安装包只支持64位操作系统!", "提示");
                    return;
                }

                int bSilent = 0;
                string curVersion = "";
                string maxVersionCanUse = "";
                int updateProductId = 0;
                string userid = "";
                int uninstallProductId = 0;
                string hwServer = "";
                // GetExeMode fills every out value in one call. Only the values belonging to the
                // returned mode are used below; for example, hwServer is used only for an update.
                InstallProcess.ExeType runType = InstallProcess.GetExeMode(args, out updateProductId, out curVersion, out maxVersionCanUse, out bSilent,
                    out uninstallProductId, out hwServer, out userid);

                if (InstallProcess.ExeType.eUpdate == runType)
                {
                    // The server domain is set before RunUpdate creates any window or proxy.
                    SoftPublishVersionRestProxy._serverDomainName = hwServer;
                    RunUpdate(updateProductId, curVersion, maxVersionCanUse, bSilent, userid);
                }
                else if (InstallProcess.ExeType.eInstall == runType)
                {
                    RunInstall();
                    // 将自身拷贝到目标目录
                    InstallProcess.CopySelfToAppDirectory();
                }
                else if (InstallProcess.ExeType.eUninstall == runType)
                {
                    RunUnInstall(uninstallProductId);
                }
                else
                {
                    MessageBox.Show("启动参数出错！");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the chosen flow is logged and Main returns; the user sees no
                // message.
                DebugLog.WriteExceptionLog(ex.Message);
            }
        }

        private static void RunUpdate(int updateProductId, string curVersion, string maxVersionCanUse, int bSilent, string userid)
        {
            CheckNewVersionWindow checkNewVersionWindow = new CheckNewVersionWindow(updateProductId, curVersion);
            // With bSilent equal to 1 the check runs without showing the window; any other value
            // shows it as a modal dialog.
            if (1 == bSilent)
            {
                checkNewVersionWindow.CheckNewVersion_Silent();
            }else
            {
                checkNewVersionWindow.ShowDialog();
            }
            // _bHasNewVersion comes from the check window; without a newer version the update ends
            // here.
            if (!checkNewVersionWindow._bHasNewVersion)
            {
                return;
            }
            
            List<OldVersionInfo> oldVersionInfos = new List<OldVersionInfo>();
            foreach (OldVersionInfo oldVersion in checkNewVersionWindow._allOldVersions)
            {
                // Only an old version whose name equals curVersion and whose root folder still
                // exists is kept. The loop stops at the first match, so the list holds zero or one
                // entry.
                if (oldVersion._versionName == curVersion && Directory.Exists(oldVersion._rootPath))
                {
                    oldVersionInfos.Add(oldVersion);
                    break;
                }
            }
            checkNewVersionWindow._allOldVersions.Clear();
            // A count other than one means no usable old install was found, so the update cannot
            // choose a destination.
            if (oldVersionInfos.Count != 1)
            {
                MessageBox.Show("在线升级出错！老版本信息异常！");
                return;
            }

            // The update goes into the parent of the old root, e.g. "C:\alvotor\A" gives
            // "C:\alvotor".
            DirectoryInfo directoryInfo = Directory.GetParent(oldVersionInfos[0]._rootPath);
            _destPathDic = directoryInfo.FullName;
            // The parent folder must still exist, since it becomes the install destination for the
            // update.
            if (!Directory.Exists(_destPathDic))
            {
                MessageBox.Show("在线升级出错！安装地址异常！");
                return;
            }
            // From here on, _allInstallInfos holds this single product, pairing the new version
            // with the one old version it replaces.
            Program._allInstallInfos.Add(updateProductId,
                                    new Tuple<NewVersionInfo, List<OldVersionInfo>>(checkNewVersionWindow._newVersion, oldVersionInfos));
            UpdateWindow dlg = new UpdateWindow();
            dlg._maxVersionCanUse = maxVersionCanUse;
            dlg.ShowDialog();
            // Only an explicit false stops the flow here, unlike RunInstall, which stops on any
            // result other than true.
            if (false == dlg.DialogResult)
            {
              return;
            }
            // A false result means the request for download addresses failed, so nothing is
            // downloaded.
            if (!InstallProcess.ApplyDownloadUrl(_allInstallInfos))
            {
                MessageBox.Show("向服务器请求下载地址出错");
                return;
            }
			
            UpdateDownloadWindow downloadWindow = new UpdateDownloadWindow();
            downloadWindow.ShowDialog();
            if (false == downloadWindow.DialogResult)
            {
              return;
            }

            UpdateSuccess updateSuccessdlg = new UpdateSuccess(updateProductId);
            updateSuccessdlg.ShowDialog();

            // report
            SoftPublishVersionRestProxy proxy = new SoftPublishVersionRestProxy();
            // The hardware code is computed once and sent with every report.
            string mac = HWHardwareCodeUtil.getHardwareCode();
            foreach (var item in Program._allInstallInfos)
            {
                // One report is sent per entry, carrying the user id and the new version name. It
                // runs after the success window closes, however that window was closed.
                proxy.reportUpdateClient(item.Key, userid, item.Value.Item1._versionName, mac);
            }
        }

        private static void RunInstall()
        {
            DebugLog.WriteDebugLog("FirstWindow");
            FirstWindow firstWindow = new FirstWindow();
            bool? bRet = firstWindow.ShowDialog();
            // A null or false result, for example when the window is closed without confirming,
            // ends the install with nothing downloaded or reported.
            if (bRet != true)
            {
                return;
            }

            DebugLog.WriteDebugLog("FirstWindow OK");
            if (true ==Program._bUserDefineInstall)
            {
                //选择用户定义的安装地址
                SelectPathWindow selectPathWindow = new SelectPathWindow();
                bRet = selectPathWindow.ShowDialog();
                if (bRet != true)
                {
                    return;
                }
                //删除掉不是选定安装的地址
                foreach (int pid in selectPathWindow._checkFalseProductIds)
                {
                    // Products unchecked in SelectPathWindow are removed, so the download, the
                    // success window and the final report all skip them. Ids not in the dictionary
                    // are ignored.
                    if (Program._allInstallInfos.ContainsKey(pid))
                    {
                        Program._allInstallInfos.Remove(pid);
                    }
                }
            }
            DownloadWindow dlg = new DownloadWindow();
            bRet =dlg.ShowDialog();
            // The download window must return true before the success window and the report run.
            if (bRet != true)
            {
                return;
            }

            // The success window's result is ignored; the report below is sent however that window
            // closes.
            InstallSuccessWindow installSuccessdlg = new InstallSuccessWindow();
            installSuccessdlg.ShowDialog();

            // report
            SoftPublishVersionRestProxy proxy = new SoftPublishVersionRestProxy();
            string mac = HWHardwareCodeUtil.getHardwareCode();
            foreach (var item in Program._allInstallInfos)
            {
                // Install reports carry no user id, unlike update reports.
                proxy.reportInstallClient(item.Key, item.Value.Item1._versionName, mac);
            }
        }

        private static void RunUnInstall(int uninstallProductId)
        {
            // Uninstall reports nothing to the server; it only shows the success window after
            // UninstallWindow returns true.
            UninstallWindow uninstallWindow = new UninstallWindow(uninstallProductId);
            bool? bRet = uninstallWindow.ShowDialog();
            if (bRet != true)
            {
                return;
            }
            UninstallSuccessWindow uninstallSuccessdlg = new UninstallSuccessWindow();
            uninstallSuccessdlg.ShowDialog();
        }
    }
}
