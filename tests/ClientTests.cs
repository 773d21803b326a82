using Launcher.Extension.Enums;
using Launcher.Extension.Exceptions;
using Launcher.Extension.Services;
using Launcher.Extension.Utils;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Launcher.Extension.Tests
{
    [Collection("GameFolder")]
    public class ClientTests
    {
        readonly GameFolderFixture fixture;

        public ClientTests(GameFolderFixture fixture)
        {
            this.fixture = fixture;
        }

        static byte[] Bytes(string text) => Encoding.UTF8.GetBytes(text);

        static string Crc(byte[] data) => Force.Crc32.Crc32Algorithm.Compute(data).ToString("x8");

        [Fact]
        public void Start_HoldsWhilePaused_DownloadsWhatDiffers_KeepsTheRest_AndStartsTheGame()
        {
            byte[] client = File.ReadAllBytes(GameFolderFixture.RustClient);
            var served = new Dictionary<string, byte[]>
            {
                ["/RustClient.exe"] = client,
                ["/missing.dat"] = Bytes("missing"),
                ["/data/changed.dat"] = Bytes("changed on the server"),
                ["/same.dat"] = Bytes("served, but never fetched"),
                ["/config.ini"] = Bytes("served config"),
                ["/client.version"] = Bytes("42"),
            };
            served["/files.md5"] = Bytes(string.Join("\n",
                "/RustClient.exe:" + Crc(client),
                "/missing.dat:" + Crc(served["/missing.dat"]),
                "/data/changed.dat:" + Crc(served["/data/changed.dat"]),
                "/same.dat:" + Crc(Bytes("same")),
                "/config.ini:" + Crc(served["/config.ini"])));
            string game = fixture.NewFolder("client-game");
            Directory.CreateDirectory(Path.Combine(game, "data"));
            File.WriteAllText(Path.Combine(game, "data", "changed.dat"), "old");
            File.WriteAllText(Path.Combine(game, "same.dat"), "same");
            File.WriteAllText(Path.Combine(game, "config.ini"), "my config");
            GameFolder.SetCurrentGame("client");
            GameFolder.PathToGame = game;
            GameFolder.ArgumentsLineGame = "-nolog +connect 127.0.0.1:28015";

            var statuses = new ConcurrentQueue<Status>();
            var progress = new ConcurrentQueue<double>();
            using (GameFolderFixture.Serve(served, out string url))
            using (ClientDownloader downloader = new ClientDownloader(url, game))
            {
                downloader.UpdatedStatusProgress += statuses.Enqueue;
                bool fetchedWhilePaused = true;
                downloader.UpdatedStatusProgress += status =>
                {
                    if (status != Status.CheckAndUpdateClient)
                        return;
                    downloader.Pause();
                    Task.Delay(500).ContinueWith(_ =>
                    {
                        fetchedWhilePaused = File.Exists(Path.Combine(game, "missing.dat"));
                        downloader.Resume();
                    });
                };
                downloader.UpdatedDownloadProgress += (percent, speed) => progress.Enqueue(percent);
                downloader.Start();

                Assert.True(GameFolderFixture.WaitForFile(Path.Combine(game, "arguments.txt")));
                Assert.True(GameFolderFixture.WaitForFile(Path.Combine(game, "client.version")));
                Assert.False(fetchedWhilePaused);
            }

            Assert.Equal(client, File.ReadAllBytes(Path.Combine(game, "RustClient.exe")));
            Assert.Equal("missing", File.ReadAllText(Path.Combine(game, "missing.dat")));
            Assert.Equal("changed on the server", File.ReadAllText(Path.Combine(game, "data", "changed.dat")));
            Assert.Equal("same", File.ReadAllText(Path.Combine(game, "same.dat")));
            Assert.Equal("my config", File.ReadAllText(Path.Combine(game, "config.ini")));
            Assert.Equal("-nolog +connect 127.0.0.1:28015", File.ReadAllText(Path.Combine(game, "arguments.txt")));
            Assert.Equal(new[] { Status.Check, Status.ParseRemote, Status.CheckAndUpdateClient, Status.StartGame, Status.StartedGame, Status.StartedGame },
                statuses.Take(6).ToArray());
            Assert.NotEmpty(progress);
            Assert.All(progress, percent => Assert.InRange(percent, 10, 100));
        }

        [Fact]
        public void CheckIsGameFilesOutdate_ComparesFilesOrClientVersion()
        {
            var served = new Dictionary<string, byte[]>
            {
                ["/files.md5"] = Bytes("/RustClient.exe:" + Crc(Bytes("client")) + "\n/absent.dat:00000000"),
                ["/client.version"] = Bytes("42"),
            };
            string game = fixture.NewFolder("checked-game");
            File.WriteAllText(Path.Combine(game, "RustClient.exe"), "client");
            File.WriteAllText(Path.Combine(game, "client.version"), "42");
            GameFolder.SetCurrentGame("checked");
            GameFolder.PathToGame = game;

            using (GameFolderFixture.Serve(served, out string url))
            {
                ClientFilesChecker checker = new ClientFilesChecker(url, game);
                Assert.False(checker.CheckIsGameFilesOutdate());
                File.WriteAllText(Path.Combine(game, "absent.dat"), "");
                Assert.True(checker.CheckIsGameFilesOutdate());
                File.WriteAllText(Path.Combine(game, "RustClient.exe"), "patched");
                Assert.False(checker.CheckIsGameFilesOutdate());

                checker.CheckOnlyClientVersion = true;
                Assert.True(checker.CheckIsGameFilesOutdate());
                File.WriteAllText(Path.Combine(game, "client.version"), "41");
                Assert.False(checker.CheckIsGameFilesOutdate());

                Assert.Throws<NoDirectoryGameException>(() => new ClientFilesChecker(url, Path.Combine(game, "none")).CheckIsGameFilesOutdate());
                Assert.Throws<NoGameFilesException>(() => new ClientFilesChecker(url, fixture.NewFolder("empty-game")).CheckIsGameFilesOutdate());
            }
        }
    }
}
