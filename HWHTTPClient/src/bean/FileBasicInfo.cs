namespace HWHTTPClient.bean
{
    /// <summary>
    /// The file that HWFileDownloadClient fetches from FileUrl.
    /// </summary>
    public class FileBasicInfo
    {
        public string FileHash { get; set; }

        public string FileKey { get; set; }

        public string Filename { get; set; }

        public long FileSize { get; set; }

        public string FileUrl { get; set; }
    }
}
