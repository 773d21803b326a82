/*
 * Builds an isolated setup for launcher tests: a uniquely named temporary root, a versions file
 * inside it, and environment variables pointing at both. It also serves in-memory files from a
 * loopback HTTP listener and polls for files written later. Parallelization is off for the whole
 * assembly because these environment variables belong to the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Extension.Tests
{
    /// <summary>
    /// GameFolder keeps static state and reads its Versions list once, so every test that touches
    /// it runs in this collection: ApplicationData is a temporary folder, and the Versions list a
    /// file there naming a GameAssembly.dll's MD5 and the RustClient stand-in's file version.
    /// </summary>
    [CollectionDefinition("GameFolder")]
    public class GameFolderCollection : ICollectionFixture<GameFolderFixture> { }

    public class GameFolderFixture : IDisposable
    {
        /// <summary>
        /// Its MD5 is the hash that the versions file pairs with 236.
        /// </summary>
        public static readonly byte[] GameAssembly = Encoding.ASCII.GetBytes("game assembly 236");
        /// <summary>
        /// The Guid suffix gives each fixture its own root, so leftovers from earlier runs cannot
        /// collide.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This lies under the folder that XDG_CONFIG_HOME is set to.
        /// </summary>
        public string ConfigFolder => Path.Combine(Root, "config", "Launchers", "Launcher");
        public static string RustClient => Path.Combine(Path.GetDirectoryName(typeof(GameFolderFixture).Assembly.Location), "RustClient.exe");

        public GameFolderFixture()
        {
            Directory.CreateDirectory(Root);
            string versions = Path.Combine(Root, "Versions.txt");
            // Each byte becomes two lowercase hex digits, so the 16-byte hash is a 32-character
            // string.
            string md5 = string.Concat(MD5.Create().ComputeHash(GameAssembly).Select(b => b.ToString("x2")));
            File.WriteAllText(versions, $"{md5};236\n1.0.0.0;exe-version\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("LAUNCHER_VERSIONS_URL", new Uri(versions).AbsoluteUri);
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so files still in use do not fail teardown.
            try { Directory.Delete(Root, true); }
            catch (IOException) { }
        }

        public string NewFolder(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Serves the files on 127.0.0.1 until the listener is stopped.</summary>
        public static HttpListener Serve(Dictionary<string, byte[]> files, out string url)
        {
            // Port 0 makes the system choose a free port, which is read and then released for
            // HttpListener to bind.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // This blocks; once the listener stops it throws, the catch absorbs that,
                        // and the loop exits.
                        HttpListenerContext context = listener.GetContext();
                        // Keys are absolute paths with a leading slash, for example "/files.md5".
                        if (files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        else
                            context.Response.StatusCode = 404;
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>Waits up to ten seconds for a file the game or a download writes.</summary>
        public static bool WaitForFile(string path)
        {
            // 100 tries of 100 ms give the ten seconds.
            for (int i = 0; i < 100 && !File.Exists(path); i++)
                Thread.Sleep(100);
            return File.Exists(path);
        }
    }
}
