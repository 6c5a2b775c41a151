/*
 * Maps a '/'-separated network-settings reply onto an EthernetSetting by reading fields 3 to 12 by
 * position; fields 0 to 2 are ignored, and a reply with fewer than 13 fields throws
 * IndexOutOfRangeException.
 */
using System;
using GreekEcrs.CitizenIII.Models;


namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToEthernetSetting
    {
        public static EthernetSetting toEthernetSetting(this string value)
        {
            EthernetSetting ethernetSetting = new EthernetSetting();
            string[] ethernet = value.Split('/');
            ethernetSetting.DHCPState = ethernet[3] == "1";
            ethernetSetting.IpAddress = ethernet[4];
            ethernetSetting.RemoteIpaddress = ethernet[5];
            // Convert.ToInt32 throws FormatException if the port text is not numeric.
            ethernetSetting.PortNumber = Convert.ToInt32(ethernet[6]);
            ethernetSetting.GateWay = ethernet[7];
            ethernetSetting.PrimaryDns = ethernet[8];
            ethernetSetting.SecondaryDns = ethernet[9];
            ethernetSetting.Mask = ethernet[10];
            // Inverted against the other flags: "0" gives true, any other text gives false.
            ethernetSetting.TcpProtocal = (ethernet[11] == "0") ? true : false;
            ethernetSetting.EnableCMDProtocalOnEthernet = ethernet[12] == "1";
            return ethernetSetting;
        }
    }
}
