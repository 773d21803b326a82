using Launcher.Extension.JsonModels;
using Launcher.Extension.JsonModels.Lite;
using Launcher.Extension.Utils;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Launcher.Extension.Tests
{
    public class ServerQueryTests
    {
        static int FreeUdpPort()
        {
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        static int StartGameServer(string gamePort, string keywords = "mp100,cp5,pls3,born1700000000")
        {
            int port = FreeUdpPort();
            new Thread(() => GameServer.Program.Main(new[] { port.ToString(), gamePort, "Test server", "Procedural Map",
                keywords, "5", "100", "headerimage=https://img.example/h.png", "url=https://site.example",
                "world.size=3500", "description_0=Hello", "description_1=World" })) { IsBackground = true }.Start();
            Thread.Sleep(200);
            return port;
        }

        [Fact]
        public async Task GetInformationAsync_FillsTheServerFromInfoAndRules()
        {
            Server server = await SteamQueryParser.GetInformationAsync("236", "127.0.0.1:" + StartGameServer("28015"));

            Assert.True(server.IsEnabled);
            Assert.Equal("Test server", server.Name);
            Assert.Equal("236", server.Version);
            Assert.Equal("127.0.0.1:28015", server.IP);
            Assert.Equal(5, server.Online);
            Assert.Equal(100, server.MaxOnline);
            Assert.Equal(3, server.CountServersPlayer);
            Assert.Equal("14.11", server.WipeDate);
            Assert.Equal("Procedural Map", server.MapName);
            Assert.Equal("https://img.example/h.png", server.ServerImageUrl);
            Assert.Equal("https://site.example", server.Url);
            Assert.Equal(3500, server.MapSize);
            Assert.Equal("Hello" + Environment.NewLine + "World" + Environment.NewLine, server.ServerDescription);

            server = await SteamQueryParser.GetInformationAsync("236", "127.0.0.1:" + StartGameServer("28015", "mp100,cp5"));
            Assert.True(server.IsEnabled);
            Assert.Equal("", server.WipeDate);
            Assert.Equal(3500, server.MapSize);
        }

        [Fact]
        public async Task GetInformationAsync_GivesTheBareServerWhenNothingAnswers()
        {
            string address = "127.0.0.1:" + FreeUdpPort();
            Server server = await SteamQueryParser.GetInformationAsync("236", address);

            Assert.False(server.IsEnabled);
            Assert.Equal(address, server.IP);
            Assert.Null(server.Name);
        }

        [Fact]
        public void ServerInfo_ParseInformation_TakesOnlineFromTheQuery_AndTheQueryPortPastTheSignedRange()
        {
            int queryPort = StartGameServer("40000");
            var info = new LauncherInformation.ServerInfo { Ip = "127.0.0.1", QueryPort = queryPort };
            info.ParseInformation();

            Assert.Equal(5, info.Online);
            Assert.Equal(100, info.MaxOnline);
            Assert.Equal("127.0.0.1:" + queryPort, info.Info.IP);

            info = new LauncherInformation.ServerInfo { Name = "", Ip = "127.0.0.1", QueryPort = FreeUdpPort() };
            info.ParseInformation();
            Assert.False(info.Info.IsEnabled);
            Assert.Null(info.Name);
        }
    }
}
