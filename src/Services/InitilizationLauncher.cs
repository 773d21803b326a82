/*
 * Static start-up helpers for the launcher process. They check that the executable carries the
 * expected name, run a self-update step through an updater extracted from the embedded resources,
 * and keep a splash window alive on its own UI thread. SetName has to precede CheckUpdate, because
 * CheckName compares against LauncherName.
 */
using Launcher.Extension.Exceptions;
using Launcher.Extension.Properties;
using Launcher.Extension.Utils;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Launcher.Extension.Services
{
    public static class InitilizationLauncher
    {
        public static string LauncherName { get; internal set; } = "Launcher.exe";
        static Window LoadingScreen;
        private static void CheckName()
        {
            if (Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) != LauncherName)
                throw new InvalidLauncherNameException(LauncherName);
        }

        /// <summary>
        /// Stores the bare name in GameFolder.NameFolder, while the name check expects it with
        /// ".exe" appended.
        /// </summary>
        public static void SetName(string name)
        {
            GameFolder.NameFolder = name;
            LauncherName = name + ".exe";
        }

        public static void CheckUpdate(string version, string launcherUrl)
        {
            // A name mismatch throws before the try, so it reaches the caller, while every later
            // failure is swallowed.
            CheckName();
            try
            {
                string nameFileUpdater = Path.Combine(
                        Path.GetDirectoryName(
                            System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName),
                        "Updater.exe");
                if (!File.Exists(nameFileUpdater))
                    File.WriteAllBytes(nameFileUpdater, Resources.Updater);
                // Version, URL and this process id are joined with spaces, so each must itself be
                // free of spaces to arrive as one argument. The launcher blocks until the updater
                // exits and then deletes it.
                string args = $"{version} {launcherUrl} {System.Diagnostics.Process.GetCurrentProcess().Id}";
                System.Diagnostics.Process.Start(nameFileUpdater, args).WaitForExit();
                File.Delete(nameFileUpdater);
            }
            catch { }
        }

        public static void ShowLoadingScreen(Application current, Type typeWindow)
        {
            current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // WPF windows need an STA thread, and Dispatcher.Run gives the splash its own message
            // loop so it stays responsive while the main thread loads. This is a foreground
            // thread, so it keeps the process alive until CloseLoadingScreen shuts its dispatcher
            // down.
            ThreadStart starter = delegate
            {
                LoadingScreen = (Window)Activator.CreateInstance(typeWindow);
                LoadingScreen.Show();
                Dispatcher.Run();
            };
            Thread t = new Thread(starter);
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public static void CloseLoadingScreen()
        {
            // LoadingScreen is assigned on the splash thread, so it is null if this runs before
            // that thread has created the window.
            LoadingScreen.Dispatcher.Invoke(new Action(() => LoadingScreen.Hide()));
            LoadingScreen.Dispatcher.InvokeShutdown();
        }
    }
}
