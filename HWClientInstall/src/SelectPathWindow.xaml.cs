/*
 * Lets the user see which products will be installed, choose a destination folder and confirm the
 * install. When the window loads, version information is fetched on a background task. On success,
 * the main product label and up to three extra check boxes are filled from
 * Program._allInstallInfos, and the install button is enabled. Extra products the user unchecks
 * are kept as ids in _checkFalseProductIds, which is public and still readable after the dialog
 * closes with DialogResult true. The chosen folder is written straight to the shared
 * Program._destPathDic.
 */
using HWClientInstall.api.bean;
using HWClientInstall.api.rest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace HWClientInstall
{
    /// <summary>
    /// SelectPathWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPathWindow : Window
    {
        /// <summary>
        /// Holds the ids of extra products the user has unchecked. The click handlers add an id
        /// only if it is absent and remove it when the box is rechecked, so an id appears at most
        /// once. It starts empty because InitProducts checks every box it shows.
        /// </summary>
        public List<int> _checkFalseProductIds = new List<int>();
        public SelectPathWindow()
        {
            InitializeComponent();
            // Item1 of the main product's ValidProductInfo entry becomes the title, followed by a
            // fixed suffix.
            this.Title = InstallProcess.ValidProductInfo[Program._mainInstallProductId].Item1+"安装";
            this.PathTextBlock.Text = Program._destPathDic;
            // The extra product boxes stay hidden until InitProducts gives them content. Hidden,
            // unlike Collapsed, keeps their layout space.
            this.Product2.Visibility = Visibility.Hidden;
            this.Product3.Visibility = Visibility.Hidden;
            this.Product4.Visibility = Visibility.Hidden;
        }

        private void windowLoaded(object sender, RoutedEventArgs e)
        {
            // For an offline install, the first label shows a status text while versions are
            // prepared. InitProducts overwrites it later.
            if (Program._bOfflineInstall)
            {
                ProductLabel1.Content = "正在解压版本...";
            }
            ShowAllProducts();
        }

        /// <summary>
        /// If fetching fails, the busy indicator stays visible and the install button is not
        /// enabled here, so the user cannot start the install from this window.
        /// </summary>
        public async void ShowAllProducts()
        {
            //产品版本信息获取
            //获取新版本信息
            bool bGetSuccess = await ApplyNewVersions();
            if (bGetSuccess)
            {
                // The code after await resumes on the UI thread, so controls can be updated
                // directly.
                InitProducts();
                installBtn.IsEnabled = true;
                busyBox.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private Task<bool> ApplyNewVersions()
        {
            return Task.Run<bool>(()=> {
                // Fetching counts as failed if preparation returns false, or if the resulting
                // dictionary lacks the main product id. In that case a message is shown and false
                // is returned.
                if (!InstallProcess.PreparAllInfos(Program._mainInstallProductId, Program._requestVersion, Program._bContainOtherProduct, Program._allInstallInfos) || Program._allInstallInfos.Count < 1 || !Program._allInstallInfos.ContainsKey(Program._mainInstallProductId))
                {
                    MessageBox.Show("向服务器请求版本出错");
                    return false;
                }
                return true;
            });
        }

        private void InitProducts()
        {
            // The label reads name, then "V", then the version. For example, name "A" and version
            // "2.1" give "AV2.1".
            ProductLabel1.Content = Program._allInstallInfos[Program._mainInstallProductId].Item1._productName + "V" + Program._allInstallInfos[Program._mainInstallProductId].Item1._versionName;
            // Each non-main product goes into the first of Product2, Product3 or Product4 whose
            // Content is null or empty. A fourth extra product finds no free box and is not shown.
            // Tag stores the id as a string for the click handlers.
            foreach (int iKey in Program._allInstallInfos.Keys)
            {
                if (iKey != Program._mainInstallProductId)
                {
                    if (Product2.Content == null || (string)Product2.Content == "")
                    {
                        Product2.Content = Program._allInstallInfos[iKey].Item1._productName + "V" + Program._allInstallInfos[iKey].Item1._versionName;
                        Product2.Visibility = Visibility.Visible;
                        Product2.IsChecked = true;
                        Product2.Tag = iKey.ToString();
                    }
                    else if (Product3.Content == null || (string)Product3.Content == "")
                    {
                        Product3.Content = Program._allInstallInfos[iKey].Item1._productName + "V" + Program._allInstallInfos[iKey].Item1._versionName;
                        Product3.Visibility = Visibility.Visible;
                        Product3.IsChecked = true;
                        Product3.Tag = iKey.ToString();
                    }
                    else if (Product4.Content == null || (string)Product4.Content == "")
                    {
                        Product4.Content = Program._allInstallInfos[iKey].Item1._productName + "V" + Program._allInstallInfos[iKey].Item1._versionName;
                        Product4.Visibility = Visibility.Visible;
                        Product4.IsChecked = true;
                        Product4.Tag = iKey.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// SelectedPath starts empty on a new dialog and the ShowDialog result is not checked. If
        /// no folder is chosen, the path stays empty and the previous destination is kept.
        /// </summary>
        private void choseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = "请选择路径";
            folderBrowserDialog.ShowDialog();
            if (!string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
            {
                Program._destPathDic = folderBrowserDialog.SelectedPath;
                this.PathTextBlock.Text = Program._destPathDic;
            }
        }

        /// <summary>
        /// The three product processes and the explorer process are stopped first. If Revit is
        /// still running, the dialog stays open. Otherwise it closes with DialogResult true.
        /// </summary>
        private void installBtn_Click(object sender, RoutedEventArgs e)
        {
            InstallProcess.TryStopBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_JZ);
            InstallProcess.TryStopBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_JD);
            InstallProcess.TryStopBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_SG);
            InstallProcess.TryStopHwExploerProcess();
            if (InstallProcess.IsRevitRunning())
            {
                MessageBox.Show("Revit正在运行，请关闭Revit后重试!");
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The id is parsed back from Tag. If Tag is not an integer string, productId stays 0 and 0
        /// is added or removed instead.
        /// </summary>
        private void Product2_Click(object sender, RoutedEventArgs e)
        {
            CheckBox product=sender as CheckBox;
            int productId = 0;
            try
            {
                productId = int.Parse((string)product.Tag);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
            
            // A checked box removes its id from the excluded list, and an unchecked box adds it.
            if (product.IsChecked == true)
            {
                if (_checkFalseProductIds.Contains(productId))
                {
                    _checkFalseProductIds.Remove(productId);
                }
            }
            else
            {
                if (!_checkFalseProductIds.Contains(productId))
                {
                    _checkFalseProductIds.Add(productId);
                }
            }
        }

        /// <summary>
        /// Uses the same Tag parsing and add/remove logic as Product2_Click.
        /// </summary>
        private void Product3_Click(object sender, RoutedEventArgs e)
        {
            CheckBox product = sender as CheckBox;
            int productId = 0;
            try
            {
                productId = int.Parse((string)product.Tag);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }

            if (product.IsChecked == true)
            {
                if (_checkFalseProductIds.Contains(productId))
                {
                    _checkFalseProductIds.Remove(productId);
                }
            }
            else
            {
                if (!_checkFalseProductIds.Contains(productId))
                {
                    _checkFalseProductIds.Add(productId);
                }
            }
        }

        /// <summary>
        /// Uses the same Tag parsing and add/remove logic as Product2_Click.
        /// </summary>
        private void Product4_Click(object sender, RoutedEventArgs e)
        {
            CheckBox product = sender as CheckBox;
            int productId = 0;
            try
            {
                productId = int.Parse((string)product.Tag);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }

            if (product.IsChecked == true)
            {
                if (_checkFalseProductIds.Contains(productId))
                {
                    _checkFalseProductIds.Remove(productId);
                }
            }
            else
            {
                if (!_checkFalseProductIds.Contains(productId))
                {
                    _checkFalseProductIds.Add(productId);
                }
            }
        }
    }
}
