// Stand-in for the game client RustClient.exe, a host program that is not rebuilt here. It writes
// the arguments it was started with to arguments.txt beside itself and exits.
using System;
using System.IO;

namespace RustClient
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.WriteAllText(Path.Combine(folder, "arguments.txt"), string.Join(" ", args));
        }
    }
}
