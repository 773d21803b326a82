using System.IO;

namespace Launcher.Extension.Utils.Crc32
{
    public static class Crc32Algorithm
    {
        /// <summary>
        /// CRC-32 of the file as 8 lowercase hex digits, the form files.md5 carries.
        /// </summary>
        public static string HashFile(string path)
        {
            return Force.Crc32.Crc32Algorithm.Compute(File.ReadAllBytes(path)).ToString("x8");
        }
    }
}
