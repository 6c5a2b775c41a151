/*
 * Carries the sixteen boolean flags of a device status reply. Receipt gets it from
 * ReadDeviceStatus and acts on the open-receipt and in-payment flags.
 */
using System.Reflection;
using System.Text;

namespace GreekEcrs.CitizenIII.Models
{
    public class DeviceStatus
    {
        public bool DeviceBusy { get; set; }

        public bool FatalError { get; set; }

        public bool PrinterPaperEnd { get; set; }

        public bool BatterWarning { get; set; }

        public bool PrinterOffline { get; set; }

        public bool FiscalFileFullOrClosed { get; set; }

        public bool PrinterTimeout { get; set; }

        public bool CutterError { get; set; }

        public bool DrawerisOpen { get; set; }

        public bool DayIsOpen { get; set; }

        public bool TransactionReceiptIsOpen { get; set; }

        public bool TransactionInPayment { get; set; }

        public bool CashInOpen { get; set; }

        public bool CashOutOpen { get; set; }

        public bool ElectronicJournalReportOpen { get; set; }

        public bool ElectronicJournalIsFull { get; set; }

        /// <summary>
        /// Writes each public property as a "Name=Value" line ending in CRLF, in the order
        /// reflection returns them, for example "DayIsOpen=True". TrimEnd then drops the final line
        /// break.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var item in GetType().GetProperties())
            {
                string name = item.Name;
                object value = item.GetValue(this);
                sb.AppendFormat("{0}={1}\r\n", name, value);
            }

            return sb.ToString().TrimEnd();
        }
    }
}
