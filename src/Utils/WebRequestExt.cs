using System;
using System.Net;
using System.Text;

namespace Launcher.Extension.Utils
{
    public static class WebRequestExt
    {
        /// <summary>
        /// The response body as text, or null when the request fails.
        /// </summary>
        public static string SendRequest(string url)
        {
            try
            {
                using (WebClient client = new WebClient() { Encoding = Encoding.UTF8 })
                    return client.DownloadString(url);
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Joins each part on with exactly one '/', whether it starts with one or not.
        /// </summary>
        public static string AppendUrl(this string url, string[] parts)
        {
            foreach (var part in parts)
                url = url.TrimEnd('/') + "/" + part.TrimStart('/');
            return url;
        }
    }
}
