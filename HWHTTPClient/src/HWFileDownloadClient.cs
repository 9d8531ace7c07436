using HWHTTPClient.bean;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace HWHTTPClient
{
    /// <summary>
    /// Streams a file from its URL to a local path, reporting progress as the bytes arrive.
    /// </summary>
    public class HWFileDownloadClient
    {
        private static HWFileDownloadClient _instance = new HWFileDownloadClient();

        private HWFileDownloadClient()
        {
        }

        public static HWFileDownloadClient getInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The full size is reported exactly once, when the whole file has arrived; a cancel throws
        /// OperationCanceledException. Returns whether the whole file arrived.
        /// </summary>
        public async Task<bool> DownAsync(FileBasicInfo fileInfo, string localPath, IProgress<FileDownResult> progress, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                HttpWebRequest request = WebRequest.CreateHttp(fileInfo.FileUrl);
                using (cancellationToken.Register(request.Abort))
                using (WebResponse response = await request.GetResponseAsync())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(localPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[81920];
                    long downloaded = 0;
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        await output.WriteAsync(buffer, 0, read, cancellationToken);
                        downloaded += read;
                        if (downloaded < fileInfo.FileSize)
                        {
                            progress.Report(GetDownResult(downloaded, fileInfo.FileSize, stopwatch.Elapsed));
                        }
                    }
                    if (downloaded != fileInfo.FileSize)
                    {
                        return false;
                    }
                    progress.Report(GetDownResult(downloaded, fileInfo.FileSize, stopwatch.Elapsed));
                    return true;
                }
            }
            catch (Exception) when (cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException(cancellationToken);
            }
            catch (Exception ex) when (ex is WebException || ex is IOException)
            {
                return false;
            }
        }

        private static FileDownResult GetDownResult(long downloaded, long fileSize, TimeSpan elapsed)
        {
            double bytesPerSecond = downloaded / Math.Max(elapsed.TotalSeconds, 0.001);
            FileDownResult result = new FileDownResult();
            result.fileSize4HasDownloaded = downloaded;
            result.speed = (bytesPerSecond / 1024).ToString("0.0") + "KB/s";
            result.remainTime = TimeSpan.FromSeconds((fileSize - downloaded) / bytesPerSecond).ToString(@"hh\:mm\:ss");
            return result;
        }
    }
}
