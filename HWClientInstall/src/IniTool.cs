/*
 * Reads single values from INI files through the Windows profile API in kernel32.
 */
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace HWClientInstall
{
    /// <summary>
    ///  C#读取ini文件中数据
    /// </summary>
    public class IniTool
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int GetPrivateProfileString(string section, string key, string defVal, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Returns an empty string when the file does not exist or the key is absent, because the
        /// default passed is empty. The 255-character buffer means values longer than 254
        /// characters come back truncated.
        /// </summary>
        public static string GetPrivateProfileString(string section, string key, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "";
            }

            StringBuilder stringBuilder = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", stringBuilder, 255, filePath);
            return stringBuilder.ToString();
        }
    }
}
