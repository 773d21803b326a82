/*
 * Holds one game server entry for the launcher's server list, serialized with Newtonsoft.Json,
 * with the [JsonIgnore] properties computed only for display. The query constructors fill it from
 * a SteamQueryNet472 ServerInfo and its rule list. Player counts and a wipe timestamp are pulled
 * out of the Keywords tag string by the static regexes, while map, image, link, size and
 * description come from named rules. The parameterless constructor serves deserialization, and the
 * three-argument one builds a placeholder that stays disabled unless told otherwise.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SteamQueryNet472.Models;
using SteamQueryNet472;

namespace Launcher.Extension.JsonModels
{
    public class Server
    {
        /// <summary>
        /// Each pattern is a literal prefix whose last letter may be absent or repeated, then
        /// digits. The helpers below strip the full prefix and parse what remains, so Keywords
        /// "pls12,cp34" yields 12 here and 34 for the "cp" pattern.
        /// </summary>
        private static readonly Regex playersCountRegex = new Regex("pls*[0-9]+", RegexOptions.Compiled);
        private static readonly Regex steamCountRegex = new Regex("cp*[0-9]+", RegexOptions.Compiled);
        private static readonly Regex wipeRegex = new Regex("born*[0-9]+", RegexOptions.Compiled);

        private static readonly Regex nosteamCountRegex = new Regex("ki*[0-9]+", RegexOptions.Compiled);
        private static readonly Regex gcCountRegex = new Regex("fl*[0-9]+", RegexOptions.Compiled);

        public bool IsEnabled { get; set; }
        public bool IsVip { get; set; }
        public string IP { get; set; }
        public string Version { get; set; }

        public string Url { get; set; }
        [JsonIgnore]
        public string PublicVersion
        {
            get
            {
                if (Version == "new")
                    return "новый";
                return Version;
            }
        }

        public string Name { get; set; }
        [JsonIgnore]
        public string PublicName
        {
            get
            {
                // Names over 50 characters are cut to their first 50 and marked with an ellipsis,
                // so a 60-character name shows as 53 characters. Null passes through, because the
                // null-conditional comparison is false.
                if (Name?.Length > 50)
                    return Name.Remove(50) + "...";
                return Name;
            }
        }

        public string ServerDescription { get; set; }
        public string ServerImageUrl { get; set; }

        public string WipeDate { get; set; }

        public string MapName { get; set; }

        public int MapSize { get; set; }

        [JsonIgnore]
        public string PublicUrl
        {
            get
            {
                // A missing or empty url rule falls back to a fixed community invite link.
                if (string.IsNullOrEmpty(Url))
                    return "https://community.example/invite";
                return Url;
            }
        }
        public int Online { get; set; }

        public string Tags { get; set; }

        [JsonIgnore]
        public string PublicOnline => $"{Online} / {MaxOnline}";

        /// <summary>
        /// Set only from the "pls" tag in the first query constructor, and left out of the JSON.
        /// </summary>
        [JsonIgnore]
        public int CountServersPlayer { get; set; }

        public int MaxOnline { get; set; }

        public Server()
        {
        }

        public Server(string version, bool isVip, string ip, string port, ServerInfo info, List<Rule> rules)
        {
            IsEnabled = true;
            IsVip = isVip;
            Version = version;
            Name = info.Name;
            MaxOnline = info.MaxPlayers;
            // A negative port in the query reply is replaced by the port string the caller passed,
            // which must then parse as an integer or int.Parse throws.
            IP = ip + ":" + ((info.Port < 0) ? int.Parse(port) : info.Port);
            Tags = info.Keywords;
            // Tags is dereferenced here, so Keywords must not be null. Without a "pls" tag,
            // CountServersPlayer keeps 0.
            if (Tags.Contains("pls"))
                GetCountPlayers();
            // Online comes from the "cp" tag rather than from ServerInfo, and is 0 when that tag
            // is missing because a failed TryParse yields 0.
            Online = GetPlayers();
            if (rules != null && rules.Count > 0)
                ParseInformationFromRule(info, rules);
        }

        /// <summary>
        /// Uses the caller's name instead of the queried one and takes the queried port as is.
        /// Rules must be non-null here, since they are enumerated without the check the other
        /// constructor makes.
        /// </summary>
        public Server(string name, string version, bool isVip, string ip, string port, ServerInfo info, List<Rule> rules)
        {
            IsEnabled = true;
            IsVip = isVip;
            Version = version;
            Name = name;
            MaxOnline = info.MaxPlayers;
            IP = ip + ":" + info.Port;
            Tags = info.Keywords;
            Online = GetPlayers();
            ParseInformationFromRule(info, rules);
        }

        private void ParseInformationFromRule(ServerInfo info, List<Rule> rules)
        {
            MapName = info.Map;
            WipeDate = GetWipe();
            foreach (Rule item in rules)
            {
                if (item.Name == "headerimage")
                    ServerImageUrl = item.Value;
                if (item.Name == "url")
                    Url = item.Value;
                // int.Parse throws on a non-numeric world.size value, which aborts the whole
                // constructor.
                if (item.Name == "world.size")
                    MapSize = int.Parse(item.Value);
                // Every rule whose name contains "description" is appended in list order, each
                // followed by a newline. The first append works on the null start value because
                // string concatenation treats null as empty.
                if (item.Name.Contains("description") && !string.IsNullOrEmpty(item.Value))
                    ServerDescription += item.Value + Environment.NewLine;
            }
        }

        public Server(string version, string ip, bool isEnabled = false)
        {
            IsEnabled = isEnabled;
            Version = version;
            IP = ip;
        }

        private string GetWipe()
        {
            // The "born" tag carries Unix seconds; without it, the parse of an empty string fails
            // and the wipe date stays empty. The result is day and month only, taken at zero
            // offset since FromUnixTimeSeconds yields a UTC value.
            if (!long.TryParse(wipeRegex.Match(Tags).Value.Replace("born", ""), out long startDateSeconds))
                return string.Empty;
            return DateTimeOffset.FromUnixTimeSeconds(startDateSeconds).ToString("dd.MM");
        }

        private int GetPlayers()
        {
            Int32.TryParse(steamCountRegex.Match(Tags).Value.Replace("cp", string.Empty), out int players);
            return players;
        }

        private void GetCountPlayers()
        {
            Int32.TryParse(playersCountRegex.Match(Tags).Value.Replace("pls", string.Empty), out int players);
            CountServersPlayer = players;
        }
    }
}
