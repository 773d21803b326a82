// Stand-in for a game's server, a host program that is not rebuilt here. It answers Valve's
// A2S_INFO and A2S_RULES queries (rules only after a challenge) on a UDP port of 127.0.0.1 with
// what it is given:
//   GameServer.exe queryPort gamePort name map keywords players maxPlayers [rule=value ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GameServer
{
    public static class Program
    {
        static readonly byte[] Challenge = { 0x12, 0x34, 0x56, 0x78 };

        public static void Main(string[] args)
        {
            UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(args[0])));
            Console.WriteLine($"GameServer: {args[2]} on 127.0.0.1:{args[0]}");
            while (true)
            {
                IPEndPoint client = null;
                byte[] request = server.Receive(ref client);
                byte[] reply = Answer(request, args);
                if (reply != null)
                    server.Send(reply, reply.Length, client);
            }
        }

        static byte[] Answer(byte[] request, string[] args)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(-1);
            if (request.Length >= 5 && request[4] == 0x54)
            {
                writer.Write((byte)0x49);
                writer.Write((byte)17);
                WriteString(writer, args[2]);
                WriteString(writer, args[3]);
                WriteString(writer, "rust");
                WriteString(writer, "Rust");
                writer.Write((short)0);
                writer.Write(byte.Parse(args[5]));
                writer.Write(byte.Parse(args[6]));
                writer.Write(new byte[] { 0, (byte)'d', (byte)'l', 0, 1 });
                WriteString(writer, "1.0");
                writer.Write((byte)0xA0);
                writer.Write(ushort.Parse(args[1]));
                WriteString(writer, args[4]);
            }
            else if (request.Length == 9 && request[4] == 0x56 && request.Skip(5).SequenceEqual(Challenge))
            {
                string[] rules = args.Skip(7).ToArray();
                writer.Write((byte)0x45);
                writer.Write((short)rules.Length);
                foreach (string rule in rules)
                {
                    int split = rule.IndexOf('=');
                    WriteString(writer, rule.Substring(0, split));
                    WriteString(writer, rule.Substring(split + 1));
                }
            }
            else if (request.Length == 9 && request[4] == 0x56)
            {
                writer.Write((byte)0x41);
                writer.Write(Challenge);
            }
            else
                return null;
            return stream.ToArray();
        }

        static void WriteString(BinaryWriter writer, string text)
        {
            writer.Write(Encoding.UTF8.GetBytes(text));
            writer.Write((byte)0);
        }
    }
}
