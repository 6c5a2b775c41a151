/*
 * Parses a '/'-separated EFT/POS configuration reply into a ReadEftPosResult, mapping fields 3 to
 * 22 by position and converting numbers and enum codes. Null or empty input returns null. Fields
 * 21 and 22 are optional and default to POL1098 and SendAlwaysM0. Field 20 is read
 * unconditionally, so the reply needs at least 21 fields.
 */
using GreekEcrs.CitizenIII.Models;
using System;

namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToReadEftPosResult
    {
        public static ReadEftPosResult toReadEftPosResult(this string str)
        {
            if (string.IsNullOrEmpty(str)) return null;
            var tmp = str.Split('/');
            var active = new ActiveTransactions();
            if (tmp.Length > 19)
            {
                // Field 19 is a string of flags read by character position; it needs at least four
                // characters, and only '1' sets a flag. For example, "1010" enables Sale and
                // PreApproval.
                var flags= tmp[19];

                active.Sale = flags[0]=='1';
                active.SaleInstallments = flags[1] == '1';
                active.PreApproval = flags[2] == '1';
                active.MailOrder = flags[3] == '1';
            }

            

            // A blank acquirer id in field 17 becomes 0 instead of throwing.
            return new ReadEftPosResult
            {
                EftPosEnabled = tmp[3].Equals("1"),
                IPAddress = tmp[4],
                Port = int.Parse(tmp[5]),
                Description = tmp[6],
                ProtocalVariant = (ProtocalVariant)(Enum.Parse(typeof(ProtocalVariant), tmp[7])),
                Timeout = int.Parse(tmp[8]),
                MainBitmapIndex = int.Parse(tmp[9]),
                SecondBitmapIndex = int.Parse(tmp[10]),
                ThirdBitmapIndex = int.Parse(tmp[11]),
                FourthBitmapIndex = int.Parse(tmp[12]),
                FifthBitmapIndex = int.Parse(tmp[13]),
                SixthBitmapIndex = int.Parse(tmp[14]),
                EftPosTid = tmp[15],
                MiddlewareEnabled = tmp[16].Equals("1"),
                MiddlewareAcqId = string.IsNullOrWhiteSpace(tmp[17])? 0: int.Parse(tmp[17]),
                MiddlewareTid = tmp[18],
                ActiveTransactions = active,
                EftPos11DigitsEcrId = (DigitsEcrId)(Enum.Parse(typeof(DigitsEcrId), tmp[20])),
                UsageType=tmp.Length>21? (UsageType)(Enum.Parse(typeof(UsageType), tmp[21])):UsageType.POL1098,
                CustomData= tmp.Length > 22 ? (CustomData)(Enum.Parse(typeof(CustomData), tmp[22])) :CustomData.SendAlwaysM0
            };
        }
    }
}
