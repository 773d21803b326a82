using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Launcher.Extension.Utils
{
    public static class StringHashExt
    {
        /// <summary>
        /// Lowercase hex SHA-1 of the UTF-8 bytes, always 40 characters long. A null input throws.
        /// </summary>
        public static string Hash(this string input)
          => string.Concat(new SHA1Managed().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
    }
}
