/*
 * Uninstalls the product whose id is passed to the constructor. On load it shows an introduction
 * image for that product. On confirm it stops related processes and refuses to go on while Revit
 * runs. It then reads the install location from install.ini under common application data and
 * deletes that folder. After that it removes the old add-in, program menu, desktop shortcut and
 * registry information. A rejected path or a failed folder delete aborts with a message; failures
 * in later cleanup steps are swallowed, and the window closes with DialogResult true.
 */
using HWClientInstall.api.bean;
using HWClientInstall.api.rest;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace HWClientInstall
{
    /// <summary>
    /// UninstallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallWindow : Window
    {
        /// <summary>
        /// Selects the image, the ini section and the cleanup targets.
        /// </summary>
        int _uninstallProductId;
        public UninstallWindow(int iProductId)
        {
            InitializeComponent();
            _uninstallProductId = iProductId;
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // Ids other than these four keep whatever image the XAML sets.
            if (_uninstallProductId == (int)InstallProcess.WhichProduct.eFamilyLib)
            {
                introduceImg.Source = new BitmapImage(new Uri(@"../Image/zkIntroduce.png", UriKind.Relative));
            }
            else if (_uninstallProductId == (int)InstallProcess.WhichProduct.eTransMaster_JZ)
            {
                introduceImg.Source = new BitmapImage(new Uri(@"../Image/jzIntroduce.png", UriKind.Relative));
            }
            else if (_uninstallProductId == (int)InstallProcess.WhichProduct.eTransMaster_JD)
            {
                introduceImg.Source = new BitmapImage(new Uri(@"../Image/jdIntroduce.png", UriKind.Relative));
            }
            else if (_uninstallProductId == (int)InstallProcess.WhichProduct.eTransMaster_SG)
            {
                introduceImg.Source = new BitmapImage(new Uri(@"../Image/sgIntroduce.png", UriKind.Relative));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A build-master process is stopped only for the three TransMaster ids. The explorer
            // process is stopped for every product.
            if(_uninstallProductId == (int)InstallProcess.WhichProduct.eTransMaster_JZ ||
               _uninstallProductId == (int)InstallProcess.WhichProduct.eTransMaster_JD ||
               _uninstallProductId == (int)InstallProcess.WhichProduct.eTransMaster_SG)
            {
                InstallProcess.TryStopBuildMasterProcess(_uninstallProductId);                
            }
            InstallProcess.TryStopHwExploerProcess();
            if (InstallProcess.IsRevitRunning())
            {
                MessageBox.Show("Revit正在运行，请关闭后重试!");
                return;
            }

            // 旧插件AddInId
            string oldAddinId = InstallProcess.ValidProductInfo[_uninstallProductId].Item2;

            //检查卸载路径          
            var destPath = "";
            // Combined with the next line this gives the common application data folder plus
            // \HongWaSoft\install\install.ini.
            string installDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\HongWaSoft\\install";
            string iniPath = Path.Combine(installDataPath, "install.ini");
            if (File.Exists(iniPath))
            {
                // The section name is "Product" followed by the id. For example, id 3 gives
                // "Product3".
                string section = "Product" + _uninstallProductId;
                destPath = IniTool.GetPrivateProfileString(section, "InstallLocation", iniPath);
            }
            // If the ini file or its InstallLocation key is missing, destPath stays empty. Folder
            // deletion is then skipped, but cleanup still runs.
            if (!String.IsNullOrEmpty(destPath))
            {
                // Before the recursive delete, the path must contain one of three product folder
                // names. A location without any of them is not deleted, and uninstall stops.
                if (!destPath.Contains("建模大师") && !destPath.Contains("翻模大师") && !destPath.Contains("族库大师"))
                {
                    MessageBox.Show(destPath+"\r\n卸载路径出错");
                    return;
                }
                try
                {
                    if (System.IO.Directory.Exists(destPath))
                    {
                        // Recursive delete. On failure a message is shown and the method returns
                        // before any cleanup, leaving the dialog open.
                        System.IO.Directory.Delete(destPath, true);
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    MessageBox.Show(destPath + "\r\n卸载失败：" + message);
                    return;
                }
            }
            if (!String.IsNullOrEmpty(oldAddinId))
            {
                try
                {
                    // destPath is passed as read, so it may be empty.
                    InstallProcess.DeleteOldAddin(oldAddinId, destPath);                  
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            //删除程序菜单
            try
            {
                // Each cleanup step has its own try, so a failure in one does not stop the ones
                // after it.
                InstallProcess.DeleteProgramMenu(_uninstallProductId);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
            //删除桌面快捷方式
            try
            {
                InstallProcess.DeleteDesktopShortCut(_uninstallProductId);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
            //删除相关信息
            try
            {
                InstallProcess.DeleteRegistryInfo(_uninstallProductId);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
            //卸载成功
            DialogResult = true;
            this.Close();
        }

    }
}
