/*
 * Describes one installed copy of a product; DownloadWindow.Apply checks that its root folder and
 * entry DLL exist and compares its version name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.IO.Compression;

namespace HWClientInstall
{
    /// <summary>
    /// 已安的老版本信息
    /// </summary>
    public class OldVersionInfo
    {
        public int _productId = 0;
        public string _addInId = "";
        public string _rootPath = "";
        public string _entryDllPath = "";
        public string _versionName = "";
    }
}
