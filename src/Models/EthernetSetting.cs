/*
 * Holds network settings and sends them as a "_/"-prefixed, slash-separated command line.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public class EthernetSetting
    {
        public bool DHCPState { get; set; }

        public string IpAddress { get; set; }

        public int PortNumber { get; set; }

        public string GateWay { get; set; }

        public string PrimaryDns { get; set; }

        public string SecondaryDns { get; set; }

        public string Mask { get; set; }

        public bool TcpProtocal { get; set; }

        public bool EnableCMDProtocalOnEthernet { get; set; }

        public string RemoteIpaddress { get; set; } = "";

        /// <summary>
        /// The port comes before the IP address, followed by the remote IP. TcpProtocal is sent
        /// inverted, true as "0", while DHCP and the command flag send true as "1".
        /// </summary>
        public override string ToString()
        {
            return
                $"_/{(DHCPState ? "1" : "0")}/{PortNumber}/{IpAddress}/{RemoteIpaddress}/{GateWay}/{PrimaryDns}/{SecondaryDns}/{Mask}/{(TcpProtocal ? "0" : "1")}/{(EnableCMDProtocalOnEthernet ? "1" : "0")}";
        }
    }
}
