/*
 * Holds the last Z number and receipt number, which ToString prints as, for example,
 * "LastZnumberValue: 5, LastReceiptNumber:12".
 */
namespace GreekEcrs.CitizenIII.Models
{
    public class LastZnumber
    {
        /// <summary>
        /// 最后的Z号
        /// </summary>
        public int LastZnumberValue { get; set; }

        /// <summary>
        /// 最后的收据号
        /// </summary>
        public int LastReceiptNumber { get; set; }

        public override string ToString()
        {
            return $"{nameof(LastZnumberValue)}: {LastZnumberValue}, {nameof(LastReceiptNumber)}:{LastReceiptNumber}";
        }
    }
}
