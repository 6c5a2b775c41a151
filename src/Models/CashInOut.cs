using System;
using System.Globalization;

namespace GreekEcrs.CitizenIII.Models
{
    public class CashInOut
    {
        public CashInOutType Type { get; set; }

        public decimal Amount { get; set; }

        public string Description { get; set; } = "";

        public PrepaymentType? PrepaymentType { get; set; }

        public string PrepaymentExtraInfo { get; set; } = "";

        /// <summary>
        /// Sent as "6/type/amount/description/prepayment type/extra", the amount with '.' decimals.
        /// The description is cut to 35 characters, with '/' as '-', and the extra info to 9; a
        /// null prepayment type leaves its field empty.
        /// </summary>
        public override string ToString()
        {
            return
                $"6/{(int) Type}/{Amount.ToString(CultureInfo.InvariantCulture)}/{Description.Replace("/", "-").Substring(0, Math.Min(Description.Length, 35))}/{(PrepaymentType.HasValue ? ((int) PrepaymentType.Value).ToString() : "")}/{PrepaymentExtraInfo.Substring(0, Math.Min(PrepaymentExtraInfo.Length, 9))}";
        }
    }
}
