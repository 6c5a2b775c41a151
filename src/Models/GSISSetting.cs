/*
 * Collects the GSIS link settings and writes them as one ']' command with nine '/'-separated
 * fields after the code; unset nullable values become empty fields.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public class GSISSetting
    {
        /// <summary>
        /// Whether the GSIS link is active, sent as 1 or 0.
        /// </summary>
        public bool ActivateGSIS { get; set; }

        public string GSISServer { get; set; } = "";

        public int? GSISPort { get; set; }

        public string AESKey { get; set; } = "";

        public int? Field6 { get; set; }

        public int? Field7 { get; set; }

        public int? Field8 { get; set; }

        public string GSISQrUrl { get; set; } = "";

        public bool? NewFunctionality { get; set; }

        public bool? EnableSendToGSIS { get; set; }

        public override string ToString()
        {
            // Booleans are sent as "1" or "0", and an unset EnableSendToGSIS is sent as an empty
            // field. For example, active with server "s", port 80 and nothing else set gives
            // "]/1/s/80//////".
            var str = $"]/{ (ActivateGSIS ? "1":"0") }/{GSISServer}" +
                $"/{ (GSISPort.HasValue ? GSISPort.Value.ToString() : "") }" +
                $"/{AESKey}" +
                $"/{ (Field6.HasValue ? (Field6).ToString() : "")}" +
                $"/{ (Field7.HasValue ? (Field7).ToString() : "") }" +
                $"/{ (Field8.HasValue ? (Field8).ToString() : "") }" +
                $"/{GSISQrUrl}/{ (EnableSendToGSIS.HasValue?(EnableSendToGSIS.Value?"1":"0"):"") }";
            return str;
        }
    }
}
