using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Launcher.Extension.Utils
{
    public static class HashExt
    {
        /// <summary>
        /// Lowercase hex MD5 of the file's bytes.
        /// </summary>
        public static string GetHashMd5(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")));
        }
    }
}
