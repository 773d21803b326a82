using System;
using System.IO;

namespace Launcher.Extension.Utils
{
    public static class Logger
    {
        static object locker = new object();

        /// <summary>
        /// The lock serialises appends across threads. Any failure while writing, such as a missing
        /// folder, is dropped. Each entry starts with a newline, so the file begins with a blank
        /// line.
        /// </summary>
        public static void Log(string outputOwner, string line)
        {
            lock (locker)
            {
                try
                {
                    File.AppendAllText(Path.Combine(GameFolder.PathToFolder, "output.log"), $"\n[{DateTime.Now}] [{outputOwner}]: " + line);
                }
                catch (Exception) { }
            }
        }
    }
}
