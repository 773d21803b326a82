using Launcher.Extension.Exceptions;
using Launcher.Extension.Services;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using WK.Libraries.BetterFolderBrowserNS;

namespace Launcher.Extension.Utils
{
    /// <summary>
    /// Keeps a folder and launch options for each version in two JSON files under roaming AppData.
    /// launcherConfig.CurrentVersion selects which entry the properties read and write.
    /// </summary>
    public static class GameFolder
    {
        /// <summary>
        /// This is the last segment of the config folder path, so changing it moves every config
        /// file and the log.
        /// </summary>
        public static String NameFolder { get; internal set; } = "Launcher";
        public static Dictionary<string, string> Versions { get => versions; }
        /// <summary>
        /// The list is downloaded once, during type initialisation, from LAUNCHER_VERSIONS_URL when
        /// set. If that fails, every later use of this class throws TypeInitializationException.
        /// </summary>
        static Dictionary<string, string> versions = ParseVersions();

        static LauncherConfig launcherConfig = null;
        /// <summary>
        /// Keyed by version name. The value may be replaced wholesale, or set to null, by
        /// ParseConfig.
        /// </summary>
        static Dictionary<string, GameConfig> PathsToGames = new Dictionary<string, GameConfig>();

        //If config is not exists launcher init application
        public static bool FirstLaunch => !File.Exists(PathToLauncherConfig);

        //The path to the launcher and config directory
        internal static string PathToFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Launchers", NameFolder);
        /// <summary>
        /// Both files hold JSON despite the .ini extension.
        /// </summary>
        static string PathToConfig => Path.Combine(PathToFolder, "gamefolders.ini");
        static string PathToLauncherConfig => Path.Combine(PathToFolder, "launcherConfig.ini");

        /// <summary>
        /// A client executable beside the running launcher wins over the saved config. Otherwise
        /// the saved path for the current version is used, or empty when that folder no longer
        /// exists. Throws when no version is selected.
        /// </summary>
        public static string PathToGame//Type setup path
        {
            get
            {
                ParseConfig();
                if (CheckAndGetGameDir(out string path))
                    return path;
                if (launcherConfig == null || string.IsNullOrEmpty(launcherConfig.CurrentVersion))
                    throw new InvalidGettingDirectoryGameException();
                path = PathsToGames[launcherConfig.CurrentVersion].PathToGame;
                if (!Directory.Exists(path))
                    return "";
                return path;
            }
            // Requires a selected version whose entry exists, and writes both config files at
            // once.
            set
            {
                if (launcherConfig == null || string.IsNullOrEmpty(launcherConfig.CurrentVersion))
                    throw new InvalidGettingDirectoryGameException();
                PathsToGames[launcherConfig.CurrentVersion].PathToGame = value;
                SaveConfig();
            }
        }
        //Verify that the file path has been transmitted
        public static bool ExistsPathGame
        {
            get
            {
                // Any exception, including no selected version, reads as false, as does an empty
                // path from a vanished folder.
                try
                {
                    return !string.IsNullOrEmpty(PathToGame);
                }
                catch (InvalidGettingDirectoryGameException) { return false; }
                catch { return false; }
            }
        }
        //Verify that the file launch settings
        public static bool ExistsArgumentsLineGame
        {
            get
            {
                try
                {
                    return true;
                }
                catch { return false; }
            }
        }

        //Get and set launch settings
        public static string ArgumentsLineGame
        {
            // Re-reads both files on every get, so changes on disk are seen. Throws when no
            // version is selected.
            get
            {
                ParseConfig();
                if (launcherConfig == null || string.IsNullOrEmpty(launcherConfig.CurrentVersion))
                    throw new InvalidGettingDirectoryGameException();
                return PathsToGames[launcherConfig.CurrentVersion].LaunchParameters;
            }
            set
            {
                if (launcherConfig == null || string.IsNullOrEmpty(launcherConfig.CurrentVersion))
                    throw new InvalidGettingDirectoryGameException();
                PathsToGames[launcherConfig.CurrentVersion].LaunchParameters = value;
                SaveConfig();
            }
        }

        /// <summary>
        /// When detection finds nothing, the user picks a folder and detection reruns. Cancelling,
        /// or picking a folder that fails the check, returns false, and a box appears only if
        /// messageBox is set.
        /// </summary>
        public static bool GetVersionGame(bool messageBox = false)
        {
            string devblog;
            while (true)
            {
                DetectGame(out devblog);
                if (string.IsNullOrEmpty(devblog))
                {
                    bool result = ChoosePathGame(detectVersion: true);
                    if (result)
                        continue;
                    else if (messageBox)
                        System.Windows.MessageBox.Show("Вы не выбрали папку с игрой", InitilizationLauncher.LauncherName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                break;
            }

            // Reached only with a non-empty version, which becomes current and gets an entry if it
            // is new.
            SetCurrentGame(devblog);
            return true;
        }


        public static string GetCurrentVersion()
        {
            // The value is discarded; this read is made only so that an unselected version
            // surfaces as InvalidGettingDirectoryGameException.
            PathToGame.ToCharArray();//error throw
            return launcherConfig.CurrentVersion;
        }

        /// <summary>
        /// True when the launcher runs from the game folder itself. path is the launcher's own
        /// folder either way.
        /// </summary>
        public static bool CheckAndGetGameDir(out string path)
        {
            path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            if (File.Exists(Path.Combine(path, "RustClient.exe")))
                return true;
            else return false;
        }

        /// <summary>
        /// The files are written only when the current version changes or a new entry with an empty
        /// path is added.
        /// </summary>
        public static void SetCurrentGame(string gameVer)
        {
            ParseConfig();
            bool needSave = false;
            //если текущая версия отличается от прописанной
            if (launcherConfig.CurrentVersion != gameVer)
                needSave = true;
            //запись текущей версии
            launcherConfig.CurrentVersion = gameVer;
            //если версии вообще нету в списке
            if (!PathsToGames.ContainsKey(gameVer))
            {
                PathsToGames.Add(gameVer, new GameConfig(String.Empty));
                needSave = true;
            }
            if (needSave)
                SaveConfig();
        }

        /// <summary>
        /// devblog stays empty on any failure. The MD5 of GameAssembly.dll is tried first, then the
        /// executable's file version, each as a key of Versions. With no RustClient.exe, the first
        /// file ending in Rust.exe is used.
        /// </summary>
        public static void DetectGame(out string devblog)
        {
            devblog = string.Empty;

            try
            {
                string exeName = "RustClient.exe";
                if (!ExistsPathGame)
                    return;
                string pathToExe = Path.Combine(PathToGame, exeName);
                var ver = Versions;
                if (!File.Exists(pathToExe))
                {
                    var files = Directory.GetFiles(PathToGame, "*Rust.exe");
                    if (files.Length == 0)
                        return;
                    else
                        pathToExe = files[0];

                }
                string gameAssembly = Path.Combine(PathToGame, "GameAssembly.dll");
                if (File.Exists(gameAssembly))
                {
                    string hashGameAssembly = HashExt.GetHashMd5(gameAssembly);
                    if (ver.ContainsKey(hashGameAssembly))
                    {
                        devblog = ver[hashGameAssembly];
                        return;
                    }
                }

                string version = FileVersionInfo.GetVersionInfo(pathToExe).FileVersion;
                if (ver.ContainsKey(version))
                {
                    devblog = ver[version];
                }
            }
            catch (InvalidGettingDirectoryGameException) { }
            catch (Exception) { }
        }
        /// <summary>
        /// Same as the overload above, but it inspects the given folder instead of the saved path.
        /// </summary>
        public static void DetectGame(string path, out string devblog)
        {
            devblog = string.Empty;

            try
            {
                string exeName = "RustClient.exe";
                string pathToExe = Path.Combine(path, exeName);
                var ver = Versions;
                if (!File.Exists(pathToExe))
                {
                    var files = Directory.GetFiles(path, "*Rust.exe");
                    if (files.Length == 0)
                        return;
                    else
                        pathToExe = files[0];

                }
                string gameAssembly = Path.Combine(path, "GameAssembly.dll");
                if (File.Exists(gameAssembly))
                {
                    string hashGameAssembly = HashExt.GetHashMd5(gameAssembly);
                    if (ver.ContainsKey(hashGameAssembly))
                    {
                        devblog = ver[hashGameAssembly];
                        return;
                    }
                }

                string version = FileVersionInfo.GetVersionInfo(pathToExe).FileVersion;
                if (ver.ContainsKey(version))
                {
                    devblog = ver[version];
                }
            }
            catch (InvalidGettingDirectoryGameException) { }
            catch (Exception) { }
        }


        /// <summary>
        /// Each non-empty line is key;value, where the key is a hash or file version and the value
        /// is the version name. A line without ";" or a duplicate key throws, which aborts type
        /// initialisation.
        /// </summary>
        static Dictionary<string, string> ParseVersions()
        {
            Dictionary<string, string> versions = new Dictionary<string, string>();
            var strings = new WebClient().DownloadString(Environment.GetEnvironmentVariable("LAUNCHER_VERSIONS_URL") ?? "https://data.example/RustInformation/main/Versions.txt").Split('\n');
            foreach (var item in strings)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                string[] data = item.Split(';');

                string hashOrFileVersion = data[0];
                string devblog = data[1];
                versions.Add(hashOrFileVersion, devblog);
            }
            return versions;
        }

        /// <summary>
        /// If either file is missing, both are first written from memory. A file that fails to
        /// parse is deleted, and its field keeps its old value until the next save recreates it. An
        /// empty launcher file yields a null config.
        /// </summary>
        static void ParseConfig()
        {
            if (!File.Exists(PathToConfig) || !File.Exists(PathToLauncherConfig))
                SaveConfig();

            string gameFolders = File.ReadAllText(PathToConfig);
            string launcherFolders = String.Empty;
            if (File.Exists(PathToLauncherConfig))
                launcherFolders = File.ReadAllText(PathToLauncherConfig);
            try
            {
                launcherConfig = JsonConvert.DeserializeObject<LauncherConfig>(launcherFolders);
            }
            catch { File.Delete(PathToLauncherConfig); }
            try
            {
                PathsToGames = JsonConvert.DeserializeObject<Dictionary<string, GameConfig>>(gameFolders);
            }
            catch { File.Delete(PathToConfig); }
        }

        /// <summary>
        /// Creates the folder if needed and always rewrites both files. A null map is saved as {},
        /// and a null launcher config is replaced by an empty one first.
        /// </summary>
        static void SaveConfig()
        {
            var folderLauncher = Path.GetDirectoryName(PathToConfig);
            if (!Directory.Exists(folderLauncher))
                Directory.CreateDirectory(folderLauncher);

            string gameFolders;
            if (PathsToGames != null)
                gameFolders = JsonConvert.SerializeObject(PathsToGames, Formatting.Indented);
            else
                gameFolders = JsonConvert.SerializeObject(new Dictionary<string, string>(), Formatting.Indented);
            File.WriteAllText(PathToConfig, gameFolders);

            if (launcherConfig == null)
                launcherConfig = new LauncherConfig();
            File.WriteAllText(PathToLauncherConfig, launcherConfig.ToString());
        }

        /// <summary>
        /// The browser opens in the saved folder when there is one. The chosen folder must be empty
        /// or hold a file containing "Client.exe" in its name. A folder whose version is not
        /// detected is kept for the current version, and returns false when none is selected.
        /// </summary>
        public static bool ChoosePathGame(bool detectVersion = false)
        {
            BetterFolderBrowser folder = new BetterFolderBrowser();

            folder.Title = "Выберите папку с игрой";
            if (ExistsPathGame)
                folder.RootFolder = PathToGame;
            folder.Multiselect = false;
            if (folder.ShowDialog() == DialogResult.OK)
            {
                string path = folder.SelectedFolder;
                if (!CheckGameDirectory(path))
                    return false;
                DetectGame(path, out string devblog);
                if (string.IsNullOrEmpty(devblog))
                    devblog = launcherConfig.CurrentVersion;
                if (string.IsNullOrEmpty(devblog))
                    return false;
                launcherConfig.CurrentVersion = devblog;
                SetCurrentGame(devblog);
                // Must come after SetCurrentGame, which selects the version and creates the entry
                // this setter writes into.
                PathToGame = path;
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty folder passes. Only top-level files are checked, and subfolders are ignored.
        /// </summary>
        static bool CheckGameDirectory(string path)
        {
            var paths = Directory.GetFiles(path);

            if (paths.Count() == 0)
                return true;
            if (paths.Any(x => x.Contains("Client.exe")))
                return true;
            return false;
        }

        /// <summary>
        /// Stored as the launcher config file; a missing property reads as null.
        /// </summary>
        public class LauncherConfig
        {
            [JsonProperty("CurrentVersion")]
            public string CurrentVersion { get; set; }

            public override string ToString() => JsonConvert.SerializeObject(this, Formatting.Indented);
        }


        /// <summary>
        /// One entry per version. Both fields are empty rather than null when absent from the JSON.
        /// </summary>
        public class GameConfig
        {
            [JsonProperty("PathToGame")]
            public string PathToGame { get; set; } = string.Empty;

            [JsonProperty("LaunchParameters")]
            public string LaunchParameters { get; set; } = string.Empty;

            public GameConfig() { }
            public GameConfig(string path) { PathToGame = path; }
        }
    }
}
