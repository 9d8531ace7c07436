/*
 * Shows the signed-in user's profile, whether this machine may start a trial, and the usage and
 * upgrade licences from SoftInitInfo. Profile data is fetched from the server on load, while trial
 * status and licences come from the info passed to the constructor. The link handlers check the
 * connection before opening web pages, and the trial button applies for a trial and then redraws
 * the licence text from a fresh GetCerts call. Logging out sets _bLogout for the opener to read
 * after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRANOLIO.net.bean;
using System.Windows.Controls;

namespace BRANOLIO.UI
{
    /// <summary>
    /// UserAuthorizeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserAuthorizeWindow : Window
    {
        public bool _bLogout = false;
        /// <summary>
        /// Licence and trial status given by the opener; not replaced after a trial is applied.
        /// </summary>
        private SoftInitInfo _userCertInfo;

        //构造函数
        public UserAuthorizeWindow(SoftInitInfo userCertInfo)
        {
            InitializeComponent();

            _userCertInfo = userCertInfo;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowUserInfo();
            ShowCanApplyTest(_userCertInfo);
            ShowLicenseInfo(_userCertInfo);

        }

        private void ShowUserInfo()
        {
            // A null user fills every field with the same failure text.
            User user = net.rest.SoftUserRest.GetUserInfo();

            if (user != null)
            {
                UserId_Val.Text = user.userId;
                Mobile_Val.Text = user.mobile;
                NickName_Val.Text = user.realName;
                Company_Val.Text = user.enterprise;
                Department_Val.Text = user.department;
                QQ_Val.Text = user.QQ;
            }
            else
            {
                UserId_Val.Text = "获取失败";
                Mobile_Val.Text = "获取失败";
                NickName_Val.Text = "获取失败";
                Company_Val.Text = "获取失败";
                Department_Val.Text = "获取失败";
                QQ_Val.Text = "获取失败";
            }
        }

        private void ShowCanApplyTest(SoftInitInfo info)
        {
            try
            {
                // Any exception here, such as from a null info, status or fault, lands in the
                // catch, which disables the button with fixed text.
                if (info != null && info.status4ApplyTestUse.canApply2TestUse)
                {
                    ApplyTest_Btn.Content = "激活试用";
                    ApplyTest_Btn.IsEnabled = true;
                }
                else
                {
                    // The server's fault text becomes the caption of the disabled button.
                    ApplyTest_Btn.Content = info.status4ApplyTestUse.myFault.faultString;
                    ApplyTest_Btn.IsEnabled = false;
                }
            }
            catch
            {
                ApplyTest_Btn.Content = "本机试用已激活";
                ApplyTest_Btn.IsEnabled = false;
            }
        }

        private void ShowLicenseInfo(SoftInitInfo info)
        {
            // Set only by type 1 usage licences; upgrade licences alone leave the no-licence label
            // visible.
            bool bHasLicenseData = false; //是否有授权数据
            string strInfo = "";
            if (info == null)
            {
                strInfo = "未找到授权信息！";
            }
            else
            {
                // Sorting by licenceType lists usage licences before upgrade licences; types other
                // than 1 and 2 are skipped, so a list holding only those yields empty text rather
                // than the not-found message.
                List<MyAvailableLicence> list = info.myAvailableLicences.OrderBy(c => c.licenceType).ToList();
                if (list.Count == 0)
                {
                    strInfo = "未找到授权信息！";
                }
                else
                {
                    foreach (MyAvailableLicence item in list)
                    {
                        //到期时间为毫秒数，按1970-01-01 08:00起算，生成年月日
                        long milliSecond = long.Parse(item.endDate);
                        // endDate must be a whole number of milliseconds counted from this start
                        // point, eight hours after the Unix epoch; for example, 86400000 adds
                        // exactly one day.
                        DateTime startTime = new DateTime(1970, 1, 1, 8, 0, 0);
                        DateTime endDate = startTime.AddMilliseconds(milliSecond);
                        // Only year, month and day are shown; the time of day is dropped.
                        string strEndDate = endDate.Year.ToString() + "年" + endDate.Month.ToString() + "月" + endDate.Day.ToString() + "日";

                        if (item.licenceType == 1)
                        {
                            // A licence in years with a length of 100 or more is shown as
                            // permanent in both the length and end-date columns.
                            string tmp = "";
            
                            if (item.timeUnit.Equals("年") && item.licenceLength >= 100)
                            {
                                // Columns are left-aligned in widths 6, 12 and 8 so lines line up
                                // in a fixed-width font; longer values push the later columns
                                // right.
                                tmp = string.Format("{0,-6} 到期时间：{1,-12} 来源：{2,-8}", "永久", "永久", item.allotSource);
                            }
                            else
                            {
                                tmp = string.Format("{0,-6} 到期时间：{1,-12} 来源：{2,-8}", item.licenceLength.ToString() + item.timeUnit.ToString(), strEndDate, item.allotSource);
                            }
                            // Each licence line is followed by an extra blank line.
                            string strPTLicense = "使用授权：" + tmp + "\r\n"; ;

                            bHasLicenseData = true;
                            strInfo = strInfo + strPTLicense;
                            strInfo = strInfo + "\r\n";
                        }
                        else if (item.licenceType == 2)
                        {
                            // Same layout as usage licences, but without setting bHasLicenseData.
                            string tmp = "";

                            if (item.timeUnit.Equals("年") && item.licenceLength >= 100)
                            {
                                tmp = string.Format("{0,-6} 到期时间：{1,-12} 来源：{2,-8}", "永久", "永久", item.allotSource);
                            }
                            else
                            {
                                tmp = string.Format("{0,-6} 到期时间：{1,-12} 来源：{2,-8}", item.licenceLength.ToString() + item.timeUnit.ToString(), strEndDate, item.allotSource);
                            }
                            string strUPLicense = "升级授权：" + tmp + "\r\n"; ;

                            strInfo = strInfo + strUPLicense;
                            strInfo = strInfo + "\r\n";
                        }
                    }
                }
            }

            //如果有授权数据，则隐藏该标签
            if (bHasLicenseData == true)
            {
                HasLicense_Lab.Visibility = Visibility.Hidden;
            }
            else
            {
                HasLicense_Lab.Visibility = Visibility.Visible;
            }

            // Replaces the whole text, so a call after a trial application fully redraws the list.
            UserLicences_TxBlock.Text = strInfo;
        }


        private void logout_Mouseup(object sender, MouseButtonEventArgs e)
        {
            _bLogout = true;
            this.Close();
        }

        private void grzx_Mouseup(object sender, MouseButtonEventArgs e)
        {
            // Each web link first checks the connection and shows a message when offline; an empty
            // URL opens nothing.
            if (!HWCommonTool.Internet.InternetConnect.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            string url4UserCenter = net.rest.SoftUserRest.GetURL4UserCenter();
            if (!string.IsNullOrEmpty(url4UserCenter))
            {
                Tool.CommonTool.OpenUrl(url4UserCenter);
            }
        }

        private void gmrj_Mouseup(object sender, MouseButtonEventArgs e)
        {
            if (!HWCommonTool.Internet.InternetConnect.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            if (!string.IsNullOrEmpty(net.rest.CommonRest.BuySoft_Link))
            {
                Tool.CommonTool.OpenUrl(net.rest.CommonRest.BuySoft_Link);
            }
        }

        private void mfsy_Mouseup(object sender, MouseButtonEventArgs e)
        {
            if (!HWCommonTool.Internet.InternetConnect.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            if (!string.IsNullOrEmpty(net.rest.CommonRest.TrailUse_Link))
            {
                Tool.CommonTool.OpenUrl(net.rest.CommonRest.TrailUse_Link);
            }
        }

        private void ApplyTest_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!HWCommonTool.Internet.InternetConnect.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            if (_userCertInfo == null || !_userCertInfo.status4ApplyTestUse.canApply2TestUse)
            {
                MessageBox.Show(_userCertInfo.status4ApplyTestUse.myFault.faultString);
                return;
            }

            // Nothing is sent unless the user answers Yes.
            if (MessageBox.Show("确认激活15天试用期？", "提示", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            Result4Apply2TestUse ret = net.rest.SoftUserRest.Apply2TestUseSoft4HasRegistryUser();
            if (ret == null)
            {
                MessageBox.Show("激活试用失败！");
                return;
            }
            if (ret.success)
            {
                //重新获取授权信息
                SoftInitInfo resetInfo = net.rest.SoftLicenseRest.GetCerts();
                // Only the licence text is refreshed; _userCertInfo and the trial button keep the
                // state they had at load.
                ShowLicenseInfo(resetInfo);
                
                // The server's msg is shown as HTML on success, and its faultString on failure.
                HtmlWindow winHtml = new HtmlWindow(ret.msg);
                winHtml.Owner = this;
                winHtml.ShowDialog();
            }
            else
            {
                HtmlWindow winHtml = new HtmlWindow(ret.myFault.faultString);
                winHtml.Owner = this;
                winHtml.ShowDialog();
            }
        }

        private void BangBtn_Click(object sender, RoutedEventArgs e)
        {
            if(!HWCommonTool.Internet.InternetConnect.IsInternetConnected())
            {
                MessageBox.Show("无法连接到网络，请检查！");
                return;
            }

            // The window closes after the attempt even when no URL came back, but stays open when
            // offline.
            string url = net.rest.SoftLicenseRest.GetBindURL();
            if (!string.IsNullOrEmpty(url))
            {
                Tool.CommonTool.OpenUrl(url);
            }

            this.Close();
        }
    }
}
