/*
 * Last window of the install flow, driven by the shared state in Program. For the HWTools4Revit
 * product, the constructor fills a combo box with the installed Revit versions whose year falls in
 * the new version's supported range, and the start button launches Revit.exe for the chosen one.
 * For other products the combo is hidden and the start button launches the product's own
 * executable from its install folder. Either way the start button then closes the window with
 * DialogResult true. The three link handlers open web pages and ignore any failure.
 */
using Autodesk.RevitAddIns;
using BRANOLIO.common.util;
using HWClientInstall.api.rest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace HWClientInstall
{
    /// <summary>
    /// InstallSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InstallSuccessWindow : Window
    {
        public InstallSuccessWindow()
        {
            InitializeComponent();
            // The title is the display name held in Item1 of the ValidProductInfo entry for the
            // main product, followed by the word for install.
            Title = InstallProcess.ValidProductInfo[Program._mainInstallProductId].Item1 + "安装";
            if (Program._mainInstallProductId == (int)InstallProcess.ProductId.HWTools4Revit)
            {
                List<RevitProduct> allRevitProducts = RevitProductUtility.GetAllInstalledRevitProducts();
                List<string> items = new List<string>();
                foreach (RevitProduct revitProduct  in allRevitProducts)
                {
                    // Only versions that pass the range check are listed, and each is shown by its
                    // short name from GetRevitProductName.
                    if (IsMainProductSupportThisVersion(revitProduct.Name))
                    {
                        items.Add(GetRevitProductName(revitProduct.Name));
                    }                                        
                }
                // The list is sorted so that names differing only in their year appear oldest
                // first, and index 0 is the earliest supported version.
                items.Sort();
                foreach (string item in items)
                {                    
                    RevitVersionCombo.Items.Add(item);
                }
                if (allRevitProducts.Count > 0)
                {
                    RevitVersionCombo.SelectedIndex = 0;
                }
            }
            else
            {
                RevitVersionCombo.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns the text before the first '-' with trailing spaces removed, so "Revit 2020 -
        /// Chinese" gives "Revit 2020". A name with no '-' comes back whole, trimmed at the end.
        /// </summary>
        private string GetRevitProductName(string productName)
        {
            string[] parts = productName.Split('-');
            string tempString = "";
            if (parts.Length >= 1)
            {
                tempString = parts[0];
            }
            else
            {
                tempString = productName;
            }
            tempString = tempString.TrimEnd();
            return tempString;
        }

        private bool IsMainProductSupportThisVersion(String revitVersionName)
        {
            // With no install info for the main product, every version is accepted.
            if (!Program._allInstallInfos.ContainsKey(Program._mainInstallProductId))
            {
                return true;//机电算量没选
            }
            // Tries each year from _minRevitVersion to _maxRevitVersion inclusive as a substring
            // of the name. With the range 2016 to 2020, a name containing "2018" is accepted. If
            // min is above max, no year is tried and every name is rejected.
            for(int i = Program._allInstallInfos[Program._mainInstallProductId].Item1._minRevitVersion; i <= Program._allInstallInfos[Program._mainInstallProductId].Item1._maxRevitVersion; i++)
            {
                 string temp= i.ToString();
                 if(revitVersionName.Contains(temp))
                 {
                     return true;                     
                 } 
            }
            return false;
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            if (Program._mainInstallProductId == (int)InstallProcess.ProductId.HWTools4Revit)
            {
                // This call comes before the running check, so it happens even when Revit is
                // already open.
                InstallProcess.TryStartBuildMasterProcess();
                // While Revit is running, the message asks the user to restart it for the change
                // to take effect, and no new instance is launched.
                if(InstallProcess.IsRevitRunning())
                {
                    MessageBox.Show("Revit正在运行，请关闭后重启Revit生效!");
                }
                else
                {
                    var revitVersion = RevitVersionCombo.SelectedValue as string;
                    List<RevitProduct> allRevitProducts = RevitProductUtility.GetAllInstalledRevitProducts();
                    foreach(RevitProduct revitProduct in allRevitProducts)
                    {
                        // A product matches when its full name contains the short name chosen in
                        // the combo. Only the first match is launched or reported missing, and
                        // then the loop ends. With nothing selected, nothing is started.
                        if(revitVersion != null && revitProduct.Name.Contains(revitVersion))
                        {
                            string revitExePath = System.IO.Path.Combine(revitProduct.InstallLocation, "Revit.exe");
                            if(!File.Exists(revitExePath))
                            {
                                MessageBox.Show("文件  " + revitExePath + "  不存在！");
                                break;
                            }
                            System.Diagnostics.Process.Start(revitExePath);
                            break;                        
                        }
                    }
                }
            }
            else
            {
                // With no install info for the main product, nothing is launched, but the window
                // still closes.
                if (Program._allInstallInfos.ContainsKey(Program._mainInstallProductId))
                {
                    var newInfo = Program._allInstallInfos[Program._mainInstallProductId].Item1;
                    string exeName = "";

                    // Each of the three client ids maps to its own executable. Any other id leaves
                    // exeName empty, so exePath is the install folder itself, which File.Exists
                    // reports as missing.
                    if (Program._mainInstallProductId == (int)InstallProcess.ProductId.CydeTroClient)
                    {
                        exeName = "HWBuildingMaster4JZ.exe";
                    }
                    else if (Program._mainInstallProductId == (int)InstallProcess.ProductId.ZenbeNoClient)
                    {
                        exeName = "HWBuildingMaster4JD.exe";
                    }else if(Program._mainInstallProductId == (int)InstallProcess.ProductId.JalneDorClient)
                    {
                        exeName = "HWBuildingMaster4SG.exe";
                    }
                    
                    string exePath = System.IO.Path.Combine(newInfo._installDestPath, exeName);
                    if (!File.Exists(exePath))
                    {
                        MessageBox.Show("文件  " + exePath + "  不存在！");
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(exePath);
                    }
                }
            }

           
            // The window closes with success in every branch, including when a launch failed or
            // the file was missing.
            DialogResult = true;
            Close();            
        }

        private void sjsm_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A failure to open the page, for example when no handler is registered for the
            // address, is swallowed, and the window stays open.
            try
            {
                System.Diagnostics.Process.Start("http://bbs.vendor.example/forum.php?mod=viewthread&tid=113&fromuid=11");
            }
            catch (System.Exception ex)
            {
                String msg = ex.Message;
            }
            
        }

        private void jxsp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://bbs.vendor.example/forum.php?mod=viewthread&tid=151&fromuid=11");
            }
            catch (System.Exception ex)
            {
                String msg = ex.Message;
            }
        }

        private void gfwz_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example");
            }
            catch (System.Exception ex)
            {
                String msg = ex.Message;
            }
        }
    }
}
