/*
 * A WPF window whose buy button opens the purchase link stored in CommonRest.BuySoft_Link, doing
 * nothing while that link is null or empty.
 */
using BRANOLIO.net.rest;
using BRANOLIO.Tool;
using System.Windows;

namespace BRANOLIO.UI
{
    /// <summary>
    /// BuyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BuyWindow : Window
    {
        public BuyWindow()
        {
            InitializeComponent();
        }

        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            // The link is read on each click, so a value set after the window opened is still
            // used.
            if (!string.IsNullOrEmpty(CommonRest.BuySoft_Link))
            {
                CommonTool.OpenUrl(CommonRest.BuySoft_Link);
            }
        }
    }
}
