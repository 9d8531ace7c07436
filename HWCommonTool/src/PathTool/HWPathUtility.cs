using System.IO;

namespace HWCommonTool.PathTool
{
    /// <summary>
    /// The servers' addresses (host[:port][/path]), read from HWServerAddress.txt beside this library.
    /// </summary>
    public class HWPathUtility
    {
        /// <summary>
        /// 授权、登录服务器地址
        /// </summary>
        public static string GetServerDomainAddress()
        {
            return GetSetting("ServerDomainAddress");
        }

        /// <summary>
        /// 公共服务器地址
        /// </summary>
        public static string GetCommonServerDomainAddress()
        {
            return GetSetting("CommonServerDomainAddress");
        }

        private static string GetSetting(string key)
        {
            string settingsPath = Path.Combine(Path.GetDirectoryName(typeof(HWPathUtility).Assembly.Location), "HWServerAddress.txt");
            foreach (string line in File.ReadAllLines(settingsPath))
            {
                string[] pair = line.Split(new char[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim() == key)
                {
                    return pair[1].Trim();
                }
            }
            return "";
        }
    }
}
