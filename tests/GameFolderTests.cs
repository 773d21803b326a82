using Launcher.Extension.Utils;
using Newtonsoft.Json.Linq;
using System.IO;
using Xunit;

namespace Launcher.Extension.Tests
{
    [Collection("GameFolder")]
    public class GameFolderTests
    {
        readonly GameFolderFixture fixture;

        public GameFolderTests(GameFolderFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Settings_AreWrittenAndReadBack()
        {
            string game = fixture.NewFolder("settings-game");
            GameFolder.SetCurrentGame("236");
            GameFolder.PathToGame = game;
            GameFolder.ArgumentsLineGame = "-windowed +connect 127.0.0.1:28015";

            JObject folders = JObject.Parse(File.ReadAllText(Path.Combine(fixture.ConfigFolder, "gamefolders.ini")));
            Assert.Equal(game, (string)folders["236"]["PathToGame"]);
            Assert.Equal("236", (string)JObject.Parse(File.ReadAllText(Path.Combine(fixture.ConfigFolder, "launcherConfig.ini")))["CurrentVersion"]);
            Assert.Equal(game, GameFolder.PathToGame);
            Assert.Equal("-windowed +connect 127.0.0.1:28015", GameFolder.ArgumentsLineGame);
            Assert.True(GameFolder.ExistsPathGame);
            Assert.False(GameFolder.FirstLaunch);
            Assert.Equal("236", GameFolder.GetCurrentVersion());

            GameFolder.SetCurrentGame("old");
            GameFolder.PathToGame = Path.Combine(fixture.Root, "no-such-folder");
            Assert.False(GameFolder.ExistsPathGame);
            Assert.Equal("old", GameFolder.GetCurrentVersion());
        }

        [Fact]
        public void DetectGame_UsesGameAssemblyHash_ThenFileVersion()
        {
            string byHash = fixture.NewFolder("by-hash");
            File.Copy(GameFolderFixture.RustClient, Path.Combine(byHash, "RustClient.exe"));
            File.WriteAllBytes(Path.Combine(byHash, "GameAssembly.dll"), GameFolderFixture.GameAssembly);
            GameFolder.DetectGame(byHash, out string devblog);
            Assert.Equal("236", devblog);

            string byVersion = fixture.NewFolder("by-version");
            File.Copy(GameFolderFixture.RustClient, Path.Combine(byVersion, "RustClient.exe"));
            File.WriteAllText(Path.Combine(byVersion, "GameAssembly.dll"), "another build");
            GameFolder.DetectGame(byVersion, out devblog);
            Assert.Equal("exe-version", devblog);

            string unknown = fixture.NewFolder("unknown");
            File.WriteAllText(Path.Combine(unknown, "RustClient.exe"), "not a program");
            GameFolder.DetectGame(unknown, out devblog);
            Assert.Equal("", devblog);

            GameFolder.SetCurrentGame("detect");
            GameFolder.PathToGame = byHash;
            GameFolder.DetectGame(out devblog);
            Assert.Equal("236", devblog);
        }

        [Fact]
        public void Log_AppendsToOutputLog()
        {
            Directory.CreateDirectory(fixture.ConfigFolder);
            Logger.Log("Tests", "first");
            Logger.Log("Tests", "second");
            string log = File.ReadAllText(Path.Combine(fixture.ConfigFolder, "output.log"));
            Assert.Contains("[Tests]: first", log);
            Assert.EndsWith("[Tests]: second", log);
        }
    }
}
