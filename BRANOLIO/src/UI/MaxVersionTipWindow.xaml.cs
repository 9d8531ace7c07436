/*
 * Dialog that shows the highest version the user may use and offers a download page, a purchase
 * link and a logout action.
 */
using BRANOLIO.net.rest;
using BRANOLIO.Tool;
using System.Windows;
using System.Windows.Input;

namespace BRANOLIO.UI
{
	/// <summary>
	/// MaxVersionTipWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MaxVersionTipWindow : Window
	{
		/// <summary>
		/// Set only by the logout handler, so after the window closes its owner can tell a logout
		/// from an ordinary close.
		/// </summary>
		public bool _bLogout;

		public MaxVersionTipWindow(string maxVersionCanUse)
		{
			this.InitializeComponent();
			this.MaxVersionLabel.Content = maxVersionCanUse;
		}

		private void lsbb_MouseUp(object sender, MouseButtonEventArgs e)
		{
			CommonTool.OpenUrl("http://vendor.example/static/Download.html");
		}

		private void BuyBtn_Click(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(CommonRest.BuySoft_Link))
			{
				CommonTool.OpenUrl(CommonRest.BuySoft_Link);
			}
		}

		private void logout_Mouseup(object sender, MouseButtonEventArgs e)
		{
			this._bLogout = true;
			base.Close();
		}

	}
}
