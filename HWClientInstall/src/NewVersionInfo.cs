/*
 * Holds data about one available release: name, version, size, file key and hash, URL, local zip
 * and install paths, and the supported Revit years, which default to 2014 through 2018 until
 * overwritten.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.IO.Compression;

namespace HWClientInstall
{
    /// <summary>
    /// 新版本信息
    /// </summary>
    public class NewVersionInfo
    {
        public long _fileSize = 0;
        public string _productName = "";
        public string _versionName = "";
        public string _applyTitle = "";
        public string _applyContent = "";
        public string _applyFileKey = "";
        public string _applyFileHash = "";
        public string _applyVersionUrl = "";
        public string _downloadZipLocalPath = "";
        public string _installDestPath = "";

        public int _minRevitVersion = 2014;
        public int _maxRevitVersion = 2018;
    }
}
