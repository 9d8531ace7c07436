/*
 * Shows a dialog whose button opens a web page in the default browser and then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace HWClientInstall.Update
{
    /// <summary>
    /// CannotUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class CannotUpdate : Window
    {
        public CannotUpdate()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://www.vendor-site.example/static/buy.html");
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

            // Close runs after the try/catch, so the window closes even when starting the browser
            // throws.
            this.Close();
        }
    }
}
