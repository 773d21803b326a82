/*
 * Reports whether the installed client matches the server without downloading anything: a true
 * result means everything matched, and false means an update is needed. It requires the folder and
 * RustClient.exe and always reads the files.md5 manifest. It then either hashes every listed file
 * or, with CheckOnlyClientVersion set, compares only the client.version text.
 */
using Launcher.Extension.Exceptions;
using Launcher.Extension.Utils;
using Launcher.Extension.Utils.Crc32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Launcher.Extension.Services
{
    public class ClientFilesChecker
    {
        public bool CheckOnlyClientVersion = false;
        private string PathToGameFolder, Url;
        private int CurrentFile, TotalFiles;

        private Dictionary<string, string> RemoteFiles = new Dictionary<string, string>();
        public ClientFilesChecker(string url, string directory)
        {
            Url = url;
            PathToGameFolder = directory;
        }

        public bool CheckIsGameFilesOutdate()
        {
            CheckDirectory();
            ParseFtpFiles();
            if (CheckOnlyClientVersion)
                return CheckIsOutdateClientVersion();
            return CheckIsOutdateFiles();
        }

        private void CheckDirectory()
        {
            if (!Directory.Exists(PathToGameFolder))
                throw new NoDirectoryGameException();

            string pathToGame = Path.Combine(PathToGameFolder, "RustClient.exe");
            // Unlike in ClientDownloader, the executable is required here regardless of any flag.
            if (!File.Exists(pathToGame))
                throw new NoGameFilesException();
        }

        private void ParseFtpFiles()
        {
            RemoteFiles.Clear();
            string response = WebRequestExt.SendRequest(Url.AppendUrl(new string[] { "/files.md5" }));
            if (string.IsNullOrEmpty(response))
                throw new ArgumentNullException($"{Url}/files.md5 return null");
            string[] files = response.Split('\n');
            foreach (var file in files)
            {
                var values = file.Split(':');
                // A repeated path makes Dictionary.Add throw, and lines without exactly one colon
                // are ignored.
                if (values.Length == 2)
                    RemoteFiles.Add(values[0], values[1]);
            }
        }

        /// <summary>
        /// Stops at the first missing file or hash mismatch and returns false, while an empty
        /// manifest returns true. Settings files are hashed here too, so a locally changed
        /// config.ini counts as a mismatch.
        /// </summary>
        private bool CheckIsOutdateFiles()
        {
            TotalFiles = RemoteFiles.Count();
            CurrentFile = 0;
            while (CurrentFile < TotalFiles)
            {
                var currentFile = RemoteFiles.ElementAt(CurrentFile);
                string nameFile = GameFolder.PathToGame + currentFile.Key;
                if (File.Exists(nameFile))
                {
                    if (Crc32Algorithm.HashFile(nameFile) == currentFile.Value)
                    {
                        CurrentFile++;
                        continue;
                    }
                    else
                        return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when the local client.version exists and its full text equals the remote reply
        /// exactly, whitespace included. ClientDownloader fetches this file last.
        /// </summary>
        private bool CheckIsOutdateClientVersion()
        {
            string nameFile = Path.Combine(GameFolder.PathToGame, "client.version");
            if (File.Exists(nameFile))
            {
                var text = File.ReadAllText(nameFile);
                var client = WebRequestExt.SendRequest(Url.AppendUrl(new string[] { "client.version" }));
                if (text == client)
                    return true;
            }
            return false;
        }
    }
}
