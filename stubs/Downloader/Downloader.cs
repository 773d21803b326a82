// Stand-in for the Downloader package, which the NuGet registry here does not serve. Written from
// ClientDownloader's calls alone: one HTTP connection per file, progress per block, pause and
// resume between blocks, retries on failure, and a completed event carrying any error.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Downloader
{
    public class DownloadConfiguration
    {
        /// <summary>Milliseconds a request or a read may take.</summary>
        public int Timeout { get; set; } = 1000;
        public bool ParallelDownload { get; set; }
        public int ParallelCount { get; set; } = 1;
        public int MaxTryAgainOnFailover { get; set; }
    }

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public long TotalBytesToReceive { get; set; }
        public long ReceivedBytesSize { get; set; }
        /// <summary>0 to 100; 0 while the size is unknown.</summary>
        public double ProgressPercentage { get; set; }
    }

    public class DownloadService
    {
        readonly DownloadConfiguration configuration;
        readonly ManualResetEventSlim running = new ManualResetEventSlim(true);

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

        public DownloadService(DownloadConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public void Pause() => running.Reset();

        public void Resume() => running.Set();

        public Task DownloadFileTaskAsync(string url, string fileName)
        {
            return Task.Run(() =>
            {
                Exception error = null;
                for (int attempt = 0; attempt <= configuration.MaxTryAgainOnFailover; attempt++)
                {
                    try
                    {
                        Download(url, fileName);
                        error = null;
                        break;
                    }
                    catch (Exception ex) { error = ex; }
                }
                DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
            });
        }

        void Download(string url, string fileName)
        {
            running.Wait();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = configuration.Timeout;
            request.ReadWriteTimeout = configuration.Timeout;
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
                Directory.CreateDirectory(folder);
                using (FileStream output = File.Create(fileName))
                {
                    long total = response.ContentLength, received = 0;
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        running.Wait();
                        output.Write(buffer, 0, read);
                        received += read;
                        DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs
                        {
                            TotalBytesToReceive = total,
                            ReceivedBytesSize = received,
                            ProgressPercentage = total > 0 ? received * 100d / total : 0
                        });
                    }
                }
            }
        }
    }
}
