/*
 * Brings a local game client in line with a remote manifest and then launches it, reporting stage
 * changes and download progress through its two events. Both events are invoked without null
 * checks, so they need subscribers before Start. Start blocks the caller: it stops if a RustClient
 * process exists, then, when CheckFiles is set, verifies the folder, reads the "name:hash"
 * manifest into RemoteFiles, compares CRC32 hashes of local files, and queues each missing or
 * differing file onto a fixed pool of five DownloadService instances. Once every transfer and the
 * client.version file are done, it starts the game and tracks its process.
 */
using Downloader;
using Launcher.Extension.Enums;
using Launcher.Extension.Exceptions;
using Launcher.Extension.Utils;
using Launcher.Extension.Utils.Crc32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Launcher.Extension.Services
{
    public class ClientDownloader : IDisposable
    {
        public delegate void UpdateDownloadProgress(double progress, double speed);
        public delegate void UpdateStatusProgress(Launcher.Extension.Enums.Status status);
        public event UpdateStatusProgress UpdatedStatusProgress;
        public event UpdateDownloadProgress UpdatedDownloadProgress;

        /// <summary>
        /// Compared by bare file name, so these local settings files are skipped wherever they sit
        /// in the manifest and are never hashed, deleted or downloaded.
        /// </summary>
        private static string[] excludeFiles = new string[] { "config.ini", "keys.cfg", "client.cfg" };
        private bool IsPaused;
        private string PathToGameFolder;
        private string Url;
        public bool CheckGameExists = false;
        Process GameProcess;
        private long DownloadBytes;
        int CurrentFile, TotalFiles;
        double PercentProgress;
        public bool CheckFiles = true;

        /// <summary>
        /// Throws when already paused. Otherwise it pauses every pool service and sets the flag
        /// that the walk and DownloadFile poll every 100 ms.
        /// </summary>
        public void Pause()
        {
            if (IsPaused)
                throw new Exception("Pause is true");
            foreach (var downloader in downloadServices)
                downloader.Key.Pause();
            IsPaused = true;
        }

        /// <summary>
        /// Mirror of Pause: throws unless paused, resumes each pool service and releases the
        /// polling loops.
        /// </summary>
        public void Resume()
        {
            if (!IsPaused)
                throw new Exception("Pause is false");
            foreach (var downloader in downloadServices)
                downloader.Key.Resume();
            IsPaused = false;
        }

        /// <summary>
        /// Shared by all five pool services. Each file may be fetched in up to 10 parallel parts,
        /// with up to 5 retries after a failure.
        /// </summary>
        DownloadConfiguration downloadConfiguration = new DownloadConfiguration()
        {
            Timeout = 1000,
            ParallelDownload = true,
            ParallelCount = 10,
            MaxTryAgainOnFailover = 5
        };

        /// <summary>
        /// Pool of download slots: the key is a service, and the value is the task of its current
        /// or last download, null until the slot is first used. The dictionary also serves as the
        /// lock object for progress callbacks.
        /// </summary>
        Dictionary<DownloadService, Task> downloadServices = new Dictionary<DownloadService, Task>();

        /// <summary>
        /// Manifest entries from files.md5, mapping a relative path to its expected hash text,
        /// cleared and refilled on each parse.
        /// </summary>
        private Dictionary<string, string> RemoteFiles = new Dictionary<string, string>();
        Stopwatch stopwatch = new Stopwatch();
        public ClientDownloader(string url, string directory)
        {
            Url = url;
            PathToGameFolder = directory;
            // Field initializers run before this body, so the shared configuration already exists
            // when these five services are built.
            for (int i = 0; i < 5; i++)
            {
                var downloadService = new DownloadService(downloadConfiguration);
                downloadServices.Add(downloadService, null);
                downloadService.DownloadProgressChanged += DownloadService_DownloadProgressChanged;
                downloadService.DownloadFileCompleted += DownloadService_DownloadFileCompleted;
            }
        }

        public bool GameIsRunning
        {
            get
            {
                // Reflects only the process started by this instance, and is false before
                // StartGame.
                return GameProcess is null ? false : !GameProcess.HasExited;
            }
        }

        public void Start()
        {
            StartCheckUpdateGame();
        }

        void StartCheckUpdateGame()
        {
            // IsGameStarted throws GameAlreadyStartedException when any process named RustClient
            // is found, and that exception leaves Start from outside the try below.
            if (IsGameStarted())
            {
                try { KillGame(); }
                catch
                {
                    return;
                }
            }
            try
            {
                if (CheckFiles)
                {
                    UpdatedStatusProgress(Enums.Status.Check);
                    CheckClient();
                    UpdatedStatusProgress(Enums.Status.ParseRemote);
                    ParseFtpFiles();
                    UpdatedStatusProgress(Enums.Status.CheckAndUpdateClient);
                    CheckUpdateFiles();
                    // Must follow CheckUpdateFiles, so the version file is fetched only after
                    // every manifest transfer has been awaited. ClientFilesChecker compares
                    // exactly this file in its version-only mode.
                    DownloadClientVersion();
                }
                UpdatedStatusProgress(Enums.Status.StartGame);
                try
                {
                    UpdatedStatusProgress(Enums.Status.StartedGame);
                    StartGame();
                }
                catch
                {
                    UpdatedStatusProgress(Enums.Status.KilledGame);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void StartGame()
        {
            string path = Path.Combine(PathToGameFolder, "RustClient.exe");
            GameProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = PathToGameFolder,
                    FileName = path,
                    Arguments = GameFolder.ArgumentsLineGame
                }
            };
            GameProcess.Exited += Process_Exited;
            // Exited is raised only when EnableRaisingEvents is set, which lets the KilledGame
            // status follow the game's own exit.
            GameProcess.EnableRaisingEvents = true;
            GameProcess.Start();
            UpdatedStatusProgress(Enums.Status.StartedGame);
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            UpdatedStatusProgress(Enums.Status.KilledGame);
        }

        private void CheckClient()
        {
            CheckDirectory();
        }

        private void CheckDirectory()
        {
            if (!Directory.Exists(PathToGameFolder))
                throw new NoDirectoryGameException();

            string pathToGame = Path.Combine(PathToGameFolder, "RustClient.exe");
            // The executable is required only when CheckGameExists is set, so an empty folder can
            // still be filled by a full download.
            if (CheckGameExists && !File.Exists(pathToGame))
                throw new NoGameFilesException();
        }

        private void ParseFtpFiles()
        {
            RemoteFiles.Clear();
            string response = WebRequestExt.SendRequest(Url.AppendUrl(new string[] { "/files.md5" }));
            // An empty reply aborts the update with ArgumentNullException before any local file is
            // touched.
            if (string.IsNullOrEmpty(response))
                throw new ArgumentNullException($"{Url}/files.md5 return null");
            string[] files = response.Split('\n');
            foreach (var file in files)
            {
                // Each kept line is "path:hash". Lines with no colon or more than one, such as
                // blank lines, are ignored, and a repeated path makes Dictionary.Add throw.
                var values = file.Split(':');
                if (values.Length == 2)
                    RemoteFiles.Add(values[0], values[1]);
            }
        }

        private void CheckUpdateFiles()
        {
            // CurrentFile is a field because the progress formulas read it from callback threads
            // while this loop advances it. The value they see is the walker's position, not the
            // index of the file that reported.
            TotalFiles = RemoteFiles.Count();
            stopwatch.Start();
            CurrentFile = 0;
            while (CurrentFile < TotalFiles)
            {
                var currentFile = RemoteFiles.ElementAt(CurrentFile);
                if (IsExclude(currentFile.Key))
                {
                    CurrentFile++;
                    continue;
                }
                string urlToFile = Url.AppendUrl(new string[] { currentFile.Key });
                // Joined by plain concatenation, not Path.Combine, so the separator between
                // GameFolder.PathToGame and the manifest path must come from one of the two
                // strings.
                string nameFile = GameFolder.PathToGame + currentFile.Key;
                while (IsPaused)
                    Thread.Sleep(100);
                if (File.Exists(nameFile))
                {
                    // A matching hash only advances the percentage. A differing file is deleted
                    // first, so the download writes a fresh copy.
                    if (Crc32Algorithm.HashFile(nameFile) == currentFile.Value)
                    {
                        UpdateProgress();
                        CurrentFile++;
                        continue;
                    }
                    File.Delete(nameFile);
                }
                DownloadFile(urlToFile, nameFile);
                CurrentFile++;
            }
            // Waits for tasks still running at the end of the walk, skipping empty slots and tasks
            // in the Created state.
            foreach (var download in downloadServices.Values)
                if (download != null && !download.IsCompleted && download.Status != TaskStatus.Created)
                    download.Wait();
        }

        private static bool IsExclude(string file)
        {
            file = Path.GetFileName(file);
            foreach (var nameFile in excludeFiles)
                if (file == nameFile)
                    return true;
            return false;
        }

        private void DownloadClientVersion()
        {
            string url = Url.AppendUrl(new string[] { "client.version" });
            string nameFile = Path.Combine(GameFolder.PathToGame, "client.version");
            DownloadFile(url, nameFile);
            Task.WaitAll(downloadServices.Values.Where(x => x != null).ToArray());
        }

        private bool IsGameStarted()
        {
            Process[] gameProcesses = Process.GetProcessesByName("RustClient");
            if (gameProcesses.Any())
                throw new GameAlreadyStartedException();
            return false;
        }

        private void KillGame()
        {
            Process[] gameProcesses = Process.GetProcessesByName("RustClient");
            if (gameProcesses.Any())
                gameProcesses.First().Kill();
        }

        /// <summary>
        /// Fills the first slot that is empty or whose task has finished. With all five busy, as
        /// for a sixth queued file, it blocks on Task.WhenAny and tries again, so at most five
        /// files transfer at once. It returns right after writing a slot, so the enumeration never
        /// resumes after the dictionary has changed.
        /// </summary>
        private void DownloadFile(string url, string filename)
        {
            while (IsPaused)
                Thread.Sleep(100);
            foreach (var downloader in downloadServices)
                if (downloader.Value is null || downloader.Value.IsCompleted)
                {
                    downloadServices[downloader.Key] = downloader.Key.DownloadFileTaskAsync(url, filename);
                    return;
                }
            Task.WhenAny(downloadServices.Values).Wait();
            DownloadFile(url, filename);
        }

        private void DownloadService_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }

        private void DownloadService_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Callbacks from several services can arrive at once, so the lock on the pool
            // dictionary serializes updates to DownloadBytes and PercentProgress.
            lock (downloadServices)
                UpdateProgress(e.TotalBytesToReceive, e.ReceivedBytesSize, e.ProgressPercentage);
        }

        /// <summary>
        /// The first 10 percent is a fixed base, and the other 90 is split evenly over manifest
        /// entries, with the reporting file's own percentage filling its share. For example,
        /// TotalFiles 10, CurrentFile 3 and 50 percent give 27 + 4.5 + 10 = 41.5.
        /// progressPercentage must be non-null.
        /// </summary>
        void UpdateProgress(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage)
        {
            double progress = 0;
            double currentProgress = (90d / TotalFiles) * (CurrentFile);
            double fileProgress = (90d / TotalFiles / 100d) * progressPercentage.Value;
            progress += currentProgress + fileProgress;
            progress += 10;
            progress = Math.Round(progress, 2);
            // A file's bytes join the running total only on its 100 percent callback, so the speed
            // adds the current received count to files already finished.
            if (progressPercentage == 100)
                DownloadBytes += totalBytesDownloaded;
            if (progress > 100)
                return;
            // The reported value only rises: lower results and results over 100 are dropped
            // without raising the event.
            if (progress > PercentProgress)
                PercentProgress = progress;
            else
                return;
            // Gives kilobytes per second since the walk began. The byte sum is divided by 1024 in
            // integer arithmetic before the division by elapsed seconds, so 2,048,000 bytes after
            // 10 s gives 200.0.
            double speed = Math.Round((DownloadBytes + totalBytesDownloaded) / 1024 / stopwatch.Elapsed.TotalSeconds, 1);
            UpdatedDownloadProgress(PercentProgress, speed);
        }

        public void KillProcessGame()
        {
            // Kills only the process launched by StartGame. Any failure, such as the process
            // exiting in between, is swallowed.
            if (GameIsRunning)
                try
                {
                    GameProcess.Kill();
                }
                catch { }
        }

        #region UpdateProgress
        /// <summary>
        /// Used for files that are already up to date. It sets the base-plus-share value directly,
        /// so TotalFiles 4 and CurrentFile 1 report 32.5, with speed 0.
        /// </summary>
        void UpdateProgress()
        {
            double progress = (90d / TotalFiles) * (CurrentFile);
            progress += 10;
            progress = Math.Round(progress, 2);
            PercentProgress = progress;
            UpdatedDownloadProgress(PercentProgress, 0);
        }
        #endregion

        public void Dispose()
        {
        }
    }
}
