// Part of the SteamQueryNet472 stand-in (see ServerQuery.cs): the replies' models.
namespace SteamQueryNet472.Models
{
    public class ServerInfo
    {
        public string Name { get; set; }
        public string Map { get; set; }
        public byte MaxPlayers { get; set; }
        /// <summary>The game port from the extra data, signed as the protocol sends it.</summary>
        public short Port { get; set; }
        public string Keywords { get; set; } = string.Empty;
    }

    public class Rule
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
