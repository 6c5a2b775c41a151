/*
 * Builds a GSISSetting from fields 3 to 9 of a '/'-separated reply; each flag is true only for
 * "1", and a reply with fewer than 10 fields throws.
 */
using System;
using GreekEcrs.CitizenIII.Models;


namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToGSISSetting
    {
        public static GSISSetting toGSISSetting(this string value)
        {
            GSISSetting gSISSetting = new GSISSetting();
            string[] GSIS = value.Split('/');
            gSISSetting.ActivateGSIS = GSIS[3] == "1";
            // '/' separates fields, so slashes inside the server and the QR URL arrive as '~' and
            // are turned back here.
            gSISSetting.GSISServer = GSIS[4].Replace("~", "/");
            gSISSetting.GSISPort = Convert.ToInt32(GSIS[5]);
            gSISSetting.AESKey = GSIS[6];
            gSISSetting.NewFunctionality = GSIS[7] == "1";
            gSISSetting.GSISQrUrl = GSIS[8].Replace("~", "/");
            gSISSetting.EnableSendToGSIS = GSIS[9] == "1";
            return gSISSetting;
        }
    }
}
