/*
 * Holds launcher settings bound from JSON: social and shop links, a promo string, the client
 * versions with their download links, and the game servers. Some keys are Russian through
 * JsonProperty, and live server numbers are kept out of JSON with JsonIgnore. ParseInformation
 * queries a server through SteamQueryParser and fills Info, Online, MaxOnline and, if empty, Name.
 * ColorBrush reads Info, so it needs that query to have run first.
 */
using System.Windows.Media;

using System.Collections.Generic;
using Launcher.Extension.JsonModels.Lite;
using System.Threading.Tasks;
using Launcher.Extension.Utils;
using Newtonsoft.Json;

namespace Launcher.Extension.JsonModels.Lite
{
    /// <summary>
    /// Содержит полную информацию о лаунчере
    /// </summary>
    public class LauncherInformation
    {
        public string UrlTelegram { get; set; } = string.Empty;
        public string UrlDiscord { get; set; } = string.Empty;
        public string UrlVk { get; set; } = string.Empty;
        public string UrlShop { get; set; } = string.Empty;
        public string Promo { get; set; } = string.Empty;

        public List<Devblog> DevBlogs { get; set; } = new List<Devblog>();
        public List<ServerInfo> Servers { get; set; } = new List<ServerInfo>();

        /// <summary>
        /// One game server entry; the defaults apply to any field the JSON omits.
        /// </summary>
        public class ServerInfo
        {
            [JsonProperty("Название сервера")]
            public string Name { get; set; } = "Test Name | SOLO | DUO";

            [JsonIgnore]
            public Color ColorBrush
            {
                // Uses the configured HexColor while the queried server reports itself enabled,
                // and grey otherwise.
                get
                {
                    return Info.IsEnabled ? HexColor.GetColorFromHex() : "#808080".GetColorFromHex();
                }
            }

            public string Ip { get; set; } = "127.0.0.1";
            public string VersionDev { get; set; } = "236";
            public string HexColor { get; set; } = "";

            /// <summary>
            /// Ignored in JSON, so after loading these stay at their defaults (100 and 0) until
            /// ParseInformation sets them.
            /// </summary>
            [JsonIgnore]
            public int MaxOnline { get; set; } = 100;
            [JsonIgnore]
            public int Online { get; set; }

            /// <summary>
            /// Assigned only by ParseInformation in this code, through the private setter.
            /// </summary>
            public Server Info { get; private set; }
            public int Port { get; set; } = 28015;
            public int QueryPort { get; set; } = 28016;

            /// <summary>
            /// Runs the query on a pool task and blocks on Wait, so the caller waits for the whole
            /// query, and a failure inside comes back as an AggregateException.
            /// </summary>
            public void ParseInformation()
            {
                //Forced Async
                Task.Run(() =>
                {
                    Info = SteamQueryParser.GetInformationAsync("", $"{Ip}:{QueryPort}").Result;

                    // A configured name wins; the server's public name is used only when the JSON
                    // sets Name empty.
                    if (string.IsNullOrEmpty(Name))
                    {
                        Name = Info.PublicName;
                    }

                    Online = Info.Online;
                    MaxOnline = Info.MaxOnline;
                }).Wait();
            }
        }
        /// <summary>
        /// One client version: its label (default "198") plus full and update download links.
        /// </summary>
        public class Devblog
        {
            [JsonProperty("Девблог")]
            public string DevblogName { get; set; } = "198";

            [JsonProperty("Ссылка на скачивание клиента")]
            public string UrlDownload { get; set; } = "";

            [JsonProperty("Ссылка на обновление клиента")]
            public string UrlUpdateDownload { get; set; } = "";
        }
    }
}
