/*
 * Holds the customer display's advertising settings and turns them into one "./"-prefixed,
 * slash-separated command line.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public class CustomerDisplaySetting
    {
        public string AdvertisingMessage { get; set; } = "";

        public bool EnableAdvertisingMessage { get; set; }

        public bool ShowDateTimeRatherThanMessage { get; set; }

        public int SecondsBeforeShowMessage { get; set; }

        /// <summary>
        /// Each '/' in the message becomes '~', and the message is cut to 96 characters. Flags go
        /// as "1" or "0". Seconds of zero or less leave the last field empty.
        /// </summary>
        public override string ToString()
        {
            return "./"
                   + AdvertisingMessage.Replace("/", "~").Substring(0, System.Math.Min(96, AdvertisingMessage.Length))
                   + "/"
                   + (EnableAdvertisingMessage ? "1" : "0")
                   + "/"
                   + (ShowDateTimeRatherThanMessage ? "1" : "0")
                   + "/"
                   + (SecondsBeforeShowMessage > 0 ? SecondsBeforeShowMessage.ToString() : "");
        }
    }
}
