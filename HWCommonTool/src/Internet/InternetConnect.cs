using System.Net.NetworkInformation;

namespace HWCommonTool.Internet
{
    public class InternetConnect
    {
        /// <summary>
        /// 判断当前主机是否联网：a network interface other than loopback is up
        /// </summary>
        public static bool IsInternetConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
