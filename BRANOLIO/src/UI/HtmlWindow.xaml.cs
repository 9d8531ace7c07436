/*
 * Shows a given HTML string in an embedded browser; its button closes the window with DialogResult
 * true.
 */
using System.Windows;
using BRANOLIO.Tool;

namespace BRANOLIO.UI
{
	/// <summary>
	/// HtmlWindow.xaml 的交互逻辑
	/// </summary>
	public partial class HtmlWindow : Window
	{
		public HtmlWindow(string html)
		{
			this.InitializeComponent();
			this.webBrowser.NavigateToString(html);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = true;
			base.Close();
		}
	}
}
