/*
 * Shown after an uninstall. Its clickable items open product web pages through the shell, and its
 * button closes the window.
 */
using HWClientInstall.api.bean;
using HWClientInstall.api.rest;
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HWClientInstall
{
    /// <summary>
    /// UninstallSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallSuccessWindow : Window
    {
        public UninstallSuccessWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Process.Start hands the URL to the shell, which opens the default browser. Any exception
        /// is caught and discarded, so a failure to open the page leaves the window running.
        /// </summary>
        private void zkds_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(@"http://www.vendor.example/static/zkds.html");
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        private void fmdsjz_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(@"http://www.vendor.example/static/fmds.html");
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        private void fmdsjd_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(@"http://www.vendor.example/static/fmdsJd.html");
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        private void fmdssg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(@"http://www.vendor.example/static/fmdsJd.html");
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
