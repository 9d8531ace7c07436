namespace HWHTTPClient.bean
{
    /// <summary>
    /// One progress report of a download; speed and remainTime are display strings.
    /// </summary>
    public class FileDownResult
    {
        public long fileSize4HasDownloaded { get; set; }

        public string speed { get; set; }

        public string remainTime { get; set; }
    }
}
