// Stand-in for the SteamQueryNet472 package, which the NuGet registry here does not serve.
// Written from SteamQueryParser's calls and the public description of Valve's A2S query protocol:
// A2S_INFO and A2S_RULES over UDP, answering a challenge (0x41) by asking again with it, one
// packet per reply.
using SteamQueryNet472.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SteamQueryNet472
{
    public class ServerQuery : IDisposable
    {
        static readonly byte[] Header = { 0xFF, 0xFF, 0xFF, 0xFF };
        readonly UdpClient client = new UdpClient();

        public bool IsConnected => client.Client.Connected;

        /// <summary>ipPort is host:port of the query port.</summary>
        public ServerQuery Connect(string ipPort)
        {
            string[] parts = ipPort.Split(':');
            client.Connect(parts[0], int.Parse(parts[1]));
            return this;
        }

        public async Task<ServerInfo> GetServerInfoAsync(CancellationToken ct)
        {
            BinaryReader reader = await QueryAsync(Encoding.ASCII.GetBytes("TSource Engine Query\0"), ct);
            ServerInfo info = new ServerInfo();
            reader.ReadByte(); // protocol
            info.Name = ReadString(reader);
            info.Map = ReadString(reader);
            ReadString(reader); // folder, game
            ReadString(reader);
            reader.ReadBytes(3); // app id, players
            info.MaxPlayers = reader.ReadByte();
            reader.ReadBytes(5); // bots, server type, environment, visibility, VAC
            ReadString(reader); // version
            if (reader.BaseStream.Position == reader.BaseStream.Length)
                return info;
            byte extra = reader.ReadByte();
            if ((extra & 0x80) != 0)
                info.Port = reader.ReadInt16();
            if ((extra & 0x10) != 0)
                reader.ReadUInt64(); // SteamID
            if ((extra & 0x40) != 0)
            {
                reader.ReadInt16(); // SourceTV port and name
                ReadString(reader);
            }
            if ((extra & 0x20) != 0)
                info.Keywords = ReadString(reader);
            return info;
        }

        public async Task<List<Rule>> GetRulesAsync(CancellationToken ct)
        {
            BinaryReader reader = await QueryAsync(new byte[] { 0x56, 0xFF, 0xFF, 0xFF, 0xFF }, ct);
            int count = reader.ReadInt16();
            List<Rule> rules = new List<Rule>();
            for (int i = 0; i < count; i++)
                rules.Add(new Rule { Name = ReadString(reader), Value = ReadString(reader) });
            return rules;
        }

        /// <summary>
        /// Sends the request, and again with the challenge when the server answers with one; the
        /// reader is left after the reply's type byte.
        /// </summary>
        async Task<BinaryReader> QueryAsync(byte[] request, CancellationToken ct)
        {
            while (true)
            {
                byte[] packet = Header.Concat(request).ToArray();
                await client.SendAsync(packet, packet.Length);
                Task<UdpReceiveResult> receive = client.ReceiveAsync();
                if (await Task.WhenAny(receive, Task.Delay(Timeout.Infinite, ct)) != receive)
                    throw new OperationCanceledException(ct);
                BinaryReader reader = new BinaryReader(new MemoryStream(receive.Result.Buffer));
                reader.ReadInt32();
                if (reader.ReadByte() != 0x41)
                    return reader;
                byte[] challenge = reader.ReadBytes(4);
                // A2S_INFO appends the challenge; A2S_RULES puts it in place of its -1.
                request = request[0] == 0x56 ? new byte[] { 0x56 }.Concat(challenge).ToArray() : request.Concat(challenge).ToArray();
            }
        }

        static string ReadString(BinaryReader reader)
        {
            List<byte> bytes = new List<byte>();
            byte b;
            while ((b = reader.ReadByte()) != 0)
                bytes.Add(b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        public void Dispose() => client.Dispose();
    }
}
