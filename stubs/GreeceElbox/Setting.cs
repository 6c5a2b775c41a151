// Stand-in for GreeceElbox, an assembly of the point-of-sale program that uses GreekEcrs.
// It holds only the members that GreekEcrs calls.
using System.Net;

namespace GreeceElbox
{
    /// <summary>
    /// The Citizen III's address, read from setting.VarosTMAddress written "host" or "host:port".
    /// </summary>
    public class Setting
    {
        public Setting(PublicLib.setting setting)
        {
            var parts = setting.VarosTMAddress.Split(':');
            ElboxIP = IPAddress.Parse(parts[0]);
            ServerPort = parts.Length > 1 ? int.Parse(parts[1]) : 9101;
        }

        public IPAddress ElboxIP { get; set; }

        public int ServerPort { get; set; }
    }
}
