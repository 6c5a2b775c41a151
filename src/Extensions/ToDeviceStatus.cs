/*
 * Splits a '/'-separated status reply and reads its second and third fields as hexadecimal bytes,
 * turning each bit into one flag of a new DeviceStatus; the first field is ignored.
 */
using GreekEcrs.CitizenIII.Models;
using System;

namespace GreekEcrs.CitizenIII.Extensions
{
    /// <summary>
    /// Parses the reply to the "?" status command.
    /// </summary>
    public static class ToDeviceStatus
    {
        /// <summary>
        /// Reads the two status bytes of the reply into a <see cref="DeviceStatus"/>.
        /// </summary>
        public static DeviceStatus toDeviceStatus(this string value)
        {
            DeviceStatus status = new DeviceStatus();
            // A reply with fewer than three fields makes ups[1] or ups[2] throw, and non-hex text
            // makes Convert.ToInt32 throw a FormatException.
            var ups = value.Split('/');

            // The byte becomes an 8-character bit string, so str[7] is the lowest bit. For example
            // "41" is 65, giving "01000001", which sets DeviceBusy (str[7]) and PrinterTimeout
            // (str[1]).
            var str = Convert.ToString(Convert.ToInt32(ups[1], 16), 2).PadLeft(8, '0');
            status.DeviceBusy = str[7] == '1';
            status.FatalError = str[6] == '1';
            status.PrinterPaperEnd = str[5] == '1';
            status.BatterWarning = str[4] == '1';
            status.PrinterOffline = str[3] == '1';
            status.FiscalFileFullOrClosed = str[2] == '1';
            status.PrinterTimeout = str[1] == '1';
            status.CutterError = str[0] == '1';


            str = Convert.ToString(Convert.ToInt32(ups[2], 16), 2).PadLeft(8, '0');
            status.DrawerisOpen = str[7] == '1';
            status.DayIsOpen = str[6] == '1';
            status.TransactionReceiptIsOpen = str[5] == '1';
            status.TransactionInPayment = str[4] == '1';
            status.CashInOpen = str[3] == '1';
            status.CashOutOpen = str[2] == '1';
            status.ElectronicJournalReportOpen = str[1] == '1';
            status.ElectronicJournalIsFull = str[0] == '1';
            return status;
        }
    }
}
