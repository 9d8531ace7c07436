using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace BRANOLIO.common.util
{
    /// <summary>
    /// 本机硬件码与计算机名
    /// </summary>
    public class HWHardwareCodeUtil
    {
        /// <summary>
        /// The lowest network adapter address of this machine, as hex digits: stable, and safe in a
        /// URL path.
        /// </summary>
        public static string getHardwareCode()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(address => address.Length > 0)
                .OrderBy(address => address)
                .FirstOrDefault() ?? "";
        }

        public static string getComputerName()
        {
            return Environment.MachineName;
        }
    }
}
