using System;
using System.Diagnostics;
using System.Text;

namespace BRANOLIO.Tool
{
	public class CommonTool
	{
		public static void OpenUrl(string url)
		{
			try
			{
				if (string.IsNullOrEmpty(url))
				{
					return;
				}
				if (!url.StartsWith("http://") && !url.StartsWith("https://"))
				{
					url = "http://" + url;
				}
				Process.Start(url);
			}
			catch (Exception)
			{
				Process.Start("iexplore.exe", url);
			}
		}

		public static String UrlEncode(String str) {
			StringBuilder sb = new StringBuilder();
			byte[] byStr = System.Text.Encoding.UTF8.GetBytes(str);
			for (int i = 0; i < byStr.Length; i++) {
				// Every UTF-8 byte is escaped, letters included: "a é" gives %61%20%c3%a9, in
				// lowercase hex padded to two digits.
				sb.Append(@"%" + Convert.ToString(byStr[i], 16).PadLeft(2, '0'));
			}
			return (sb.ToString());
		}
	}
}
