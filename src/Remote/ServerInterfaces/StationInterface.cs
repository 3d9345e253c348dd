/*
 * Builds the station list from the DemoStations app setting rather than through the central-server
 * caller, parsing comma-separated Name@IP entries into NameIP pairs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

using MShared.Common;

namespace MManager.Remote.ServerInterfaces
{
    public class StationInterface
    {
        readonly HttpMethodCaller caller;

        public string message = "";

        public StationInterface()
        {
            this.caller = new HttpMethodCaller(Config.CentralServerURL);
        }

        public async Task<List<NameIP>> List()
        {
            string str = ConfigurationManager.AppSettings["DemoStations"]?.ToString() ?? "";
            List<NameIP> stations = new List<NameIP>();
            // For example "Alpha@h1,@h2,Beta" yields only ("Alpha","h1"), because "@h2" has '@' at
            // index 0 and "Beta" has none, so both fail pos > 0; a missing setting gives an empty
            // list.
            str.Split(',').ToList().ForEach(s =>
            {
                int pos = s.IndexOf('@');
                if (pos > 0)
                {
                    stations.Add(new NameIP(s.Substring(0, pos).Trim(), s.Substring(pos + 1).Trim()));
                }
            });
            return stations;
        }

        public record struct NameIP(string Name, string IP);
    }
}
