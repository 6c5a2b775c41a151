/*
 * Reads the last Z number from field 3 and the last receipt number from field 4 of a '/'-separated
 * reply, trimming spaces first; "x/y/z/ 12/345" gives 12 and 345.
 */
using System;
using GreekEcrs.CitizenIII.Models;
namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToLastZNumber
    {
        public static LastZnumber ToLastZnumber(this string str)
        {
            string[] result = str.Split('/');
            if (result.Length >= 5)
            {
                // Text that is not an integer throws a FormatException naming the property, so no
                // partial result is returned.
                if (!int.TryParse(result[3].Trim(), out int z))
                {
                    throw new FormatException("LastZnumberValue is not a valid integer.");
                }

                if (!int.TryParse(result[4].Trim(), out int r))
                {
                    throw new FormatException("LastReceiptNumber is not a valid integer.");
                }

                return new LastZnumber
                {
                    LastZnumberValue = z,
                    LastReceiptNumber = r
                };
            }
            // A reply with fewer than five fields returns null instead of throwing.
            return null;
        }
    }
}
