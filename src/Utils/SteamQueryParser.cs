using Launcher.Extension.JsonModels;
using SteamQueryNet472;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Launcher.Extension.Utils
{
    public class SteamQueryParser
    {
        /// <summary>
        /// Always returns a Server. It is the bare one built from version and address when
        /// connecting or the info query fails, otherwise one filled with info and rules.
        /// </summary>
        public static async Task<Server> GetInformationAsync(string version, string ipPort)
        {
            Server server = new Server(version, ipPort, false);
            // ipPort must be host:port. Without a colon, the [1] index throws before any query is
            // made.
            string ip = ipPort.Split(':')[0];
            string port = ipPort.Split(':')[1];

            // One second, counted from here, covers both queries, so a slow info reply leaves less
            // time for the rules.
            var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(1));
            var ct = cancellation.Token;
            ct.ThrowIfCancellationRequested();
            using (ServerQuery serverQuery = new ServerQuery())
            {
                var queryServer = serverQuery.Connect(ipPort);
                if (!serverQuery.IsConnected)
                    return server;
                List<SteamQueryNet472.Models.Rule> rules = null;
                SteamQueryNet472.Models.ServerInfo info = null;
                try
                {
                    info = await queryServer.GetServerInfoAsync(ct);
                }
                catch (Exception)
                {
                    return server;
                }
                if(info == null)
                    return server;

                // Rules are optional. A failed or null rules reply still yields a filled server,
                // with an empty list.
                try
                {
                    rules = await queryServer.GetRulesAsync(ct);
                }
                catch { }
                if(rules == null)
                    rules = new List<SteamQueryNet472.Models.Rule>();

                server = new Server(version, false, ip, port, info, rules);
            }
            return server;
        }
    }
}
