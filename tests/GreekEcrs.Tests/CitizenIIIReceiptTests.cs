/*
 * Runs the receipt facade against the Citizen III device that CitizenIIIDeviceCollection starts on
 * port 9101, and checks each outcome in two ways. The first is the facade's own return values; the
 * second is a separate CitizenIIIClient that reads status, table and counter values from the same
 * device. Each test starts its own device in a using declaration, so the device's state begins
 * from the Start arguments (open table, last Z) and is gone when the test ends. Bill builds the
 * sale every test sends, and ProgramTerminal sets up EFTPOS terminal 7, the id named in the bill's
 * PosId.
 */
using System;
using System.IO;
using GreekEcrs.CitizenIII;
using GreekEcrs.CitizenIII.Exceptions;
using GreekEcrs.CitizenIII.Models;
using PublicLib;
using Xunit;
using Device = CitizenIIIDevice.CitizenIIIDevice;

namespace GreekEcrs.Tests
{
    using Receipt = GreekEcrs.CitizenIII.Receipt;

    /// <summary>
    /// The point-of-sale facade GreekEcrs.CitizenIII.Receipt against the stand-in.
    /// </summary>
    [Collection("Citizen III device")]
    public class CitizenIIIReceiptTests
    {
        /// <summary>
        /// One setting object is shared by the facade and by every bill; VarosTMAddress gives the
        /// device's address.
        /// </summary>
        private static readonly setting Setting = new setting { VarosTMAddress = "127.0.0.1", ShowBarcode = true };

        /// <summary>
        /// Coffee 2 x 2.50 sold at 2.00, water 1 x 1.00 in its own packaging.
        /// </summary>
        private static BillInfo Bill(BillInfo.Payways payway = BillInfo.Payways.Naxtoi, string nickName = "")
        {
            // Prijem 5 pays the 5.00 total exactly: coffee 2 x 2.50 less 1.00 discount is 4.00,
            // plus water 1.00. Tests lower it to leave a balance or change payway and PosId to
            // pick a terminal.
            var bill = new BillInfo(Setting) { Payway = payway, NickName = nickName, Prijem = 5m, PosId = "id=7;" };
            var goods = bill.get_GoodsListForStore(bill.isWipe);
            // The rows go straight into the goods table the bill hands back, so they are what the
            // facade later sells; DBNull fills the column that the water row sets to 1.
            goods.Rows.Add(1, "D1", "5201", "Coffee", 2.0, 2.5m, 2.5m, DBNull.Value, 2m, 4m, 24m, 3, false);
            goods.Rows.Add(2, "D1", "5202", "Water", 1.0, 1m, 1m, 1m, 1m, 1m, 13m, 2, true);
            return bill;
        }

        /// <summary>
        /// Each call opens a new connection to the device, and the caller disposes it when done.
        /// </summary>
        private static CitizenIIIClient Client() => new CitizenIIIClient("127.0.0.1");

        private static void ProgramTerminal(int id)
        {
            var client = Client();
            // Registers terminal 7 as a local EFTPOS; the card payments for id 7 below run only
            // after this call.
            client.SetEftPos(new EftPosSet { CommandType = EftPosCommandType.ProgramEftPos, EftPosId = id, EftPosType = EftPosType.LocalEftPos, ProtocalVariant = ProtocalVariant.Variant1 });
            client.Dispose();
        }

        [Fact]
        public void Sells_a_bill_pays_it_in_cash_and_cancels_the_next()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var receipt = new Receipt(Setting);
            var bill = Bill();

            // A result of 0 means the sale went through, and ItemSaleResults keeps one entry per
            // sold row with the bill's Doklad and the row's item id.
            Assert.Equal(0, receipt.PrintReciept(bill));
            Assert.Equal(2, receipt.ItemSaleResults.Count);
            Assert.Equal("D1", receipt.ItemSaleResults[0].Doklad);
            Assert.Equal(2, receipt.ItemSaleResults[1].ItemId);
            // Null means nothing is left to pay: the 5.00 received covers the total and the
            // receipt closes as receipt 1.
            Assert.Null(receipt.SetPayment(bill));

            var client = Client();
            Assert.Equal(1, client.ReadLastZNumber().LastReceiptNumber);
            // The device writes each receipt as text under C:\CITIZENIII in folders named by its
            // device id and 0001. The discount line reads 20% because selling 2.50 at 2.00 takes
            // 0.50 off each of two units.
            var file = File.ReadAllLines(Path.Combine(@"C:\CITIZENIII", Device.DeviceId, "0001", Device.DeviceId + "_0001_000001_a.txt"));
            Assert.Contains("5201 Coffee 2 x 2.50 = 5.00", file);
            Assert.Contains("Εκπτωση 20% 1 x 1.00 = -1.00", file);
            Assert.Contains("TOTAL 5.00", file);

            // This second sale is opened and then cancelled; the counter stays at 1, so a
            // cancelled receipt is not counted.
            receipt.PrintReciept(Bill());
            Assert.Equal(0, receipt.CancelTransaction());
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            Assert.Equal(1, client.ReadLastZNumber().LastReceiptNumber);
            client.Dispose();
        }

        [Fact]
        public void Payment_returns_while_cash_is_short_waits_for_the_terminal_and_fails_on_an_unknown_one()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var receipt = new Receipt(Setting);
            var client = Client();

            var shortBill = Bill();
            shortBill.Prijem = 3m;
            receipt.PrintReciept(shortBill);
            // With 3.00 received against 5.00 the receipt stays open and the 2.00 still due comes
            // back as 200, in hundredths; cancelling clears it for the next sale.
            Assert.Equal(200m, receipt.SetPayment(shortBill).BalanceToPay);
            receipt.CancelTransaction();

            ProgramTerminal(7);
            var card = Bill(BillInfo.Payways.ExpressPos);
            card.Prijem = 1m;
            // Cash 1.00 plus the rest on terminal 7: SetPayment waits for the terminal and returns
            // null once the receipt is closed, which becomes receipt 1 because the short one was
            // cancelled.
            receipt.PrintReciept(card);
            Assert.Null(receipt.SetPayment(card));
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            Assert.Equal(1, client.ReadLastZNumber().LastReceiptNumber);

            var unknown = Bill(BillInfo.Payways.ExpressIris);
            unknown.Prijem = 0m;
            unknown.PosId = "id=8;";
            receipt.PrintReciept(unknown);
            // No terminal 8 is programmed, so payment throws with the terminal id in its message
            // and leaves the receipt open.
            var error = Assert.Throws<EftPosPaymentUnsucessfullException>(() => receipt.SetPayment(unknown));
            Assert.Contains("EFTPOS 8", error.Message);
            Assert.True(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            client.Dispose();
        }

        [Fact]
        public void Orders_to_a_table_returns_a_line_and_closes_the_table()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var receipt = new Receipt(Setting);
            var client = Client();

            // The leading number of the nick name picks table 12. Each call adds an order to the
            // table without leaving a receipt open, and the two identical orders sum to 8.00.
            Assert.Equal(0, receipt.OpenTableOrder(Bill(nickName: "12-Terrace")));
            Assert.Equal(0, receipt.OpenTableOrder(Bill(nickName: "12-Terrace")));
            var status = client.ReadOpenTableStatus(12);
            Assert.Equal(2, status.OrdersCount);
            Assert.Equal(8m, status.TotalAmount);
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);

            // Returns the first line of the last order by its ItemLineId, and the table total
            // falls by that line's 4.00.
            Assert.Equal(0, receipt.DeleteItemInTableOrder("12-Terrace", 0, receipt.ItemSaleResults[0].ItemLineId));
            Assert.Equal(4m, client.ReadOpenTableStatus(12).TotalAmount);

            // Closing settles the table and moves the receipt counter to 2.
            Assert.Equal("OK", receipt.CloseTable(Bill(nickName: "12-Terrace")));
            Assert.True(client.ReadOpenTableStatus(12).IsClosed);
            Assert.Equal(2, client.ReadLastZNumber().LastReceiptNumber);
            client.Dispose();
        }

        [Fact]
        public void Close_table_refuses_a_bill_without_table_a_voucher_and_what_the_device_refuses()
        {
            using var device = CitizenIIIDeviceCollection.Start(openTable: 3);
            var receipt = new Receipt(Setting);

            // Codes that start with '!' are refusals made before the device is reached: 9014 for a
            // bill with no table in its nick name, 9015 for a voucher payway. Bank and ExpressPos2
            // instead return the device's error text.
            Assert.Equal("!9014", receipt.CloseTable(Bill()));
            Assert.Equal("!9015", receipt.CloseTable(Bill(BillInfo.Payways.Gnomio, "3")));
            Assert.Contains("D2", receipt.CloseTable(Bill(BillInfo.Payways.Bank, "3")));
            Assert.Contains("9F", receipt.CloseTable(Bill(BillInfo.Payways.ExpressPos2, "3")));
            ProgramTerminal(7);
            // Once terminal 7 is programmed, the Iris payway closes table 3 and returns "OK".
            Assert.Equal("OK", receipt.CloseTable(Bill(BillInfo.Payways.ExpressIris, "3")));
        }

        [Fact]
        public void Returning_the_last_line_closes_the_table_left_empty()
        {
            using var device = CitizenIIIDeviceCollection.Start(openTable: 4);
            var receipt = new Receipt(Setting);
            var client = Client();

            Assert.Equal(0, receipt.DeleteItemInTableOrder("4", 0, 1));
            Assert.True(client.ReadOpenTableStatus(4).IsClosed);
            Assert.Equal(2, client.ReadLastZNumber().LastReceiptNumber);
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            client.Dispose();
        }

        [Fact]
        public void Till_helpers_read_print_and_close_the_day()
        {
            using var device = CitizenIIIDeviceCollection.Start(lastZ: 12);
            var receipt = new Receipt(Setting);

            // An empty string means there is nothing to warn about; compare lastZ 1800 in the last
            // test.
            Assert.Equal(string.Empty, receipt.PrinterInfoCheckStatus());
            Assert.False(receipt.GetDeviceStatus().Result.DayIsOpen);
            // CutPaper hands back the raw reply, beginning with reply code 00.
            Assert.StartsWith("00/", receipt.CutPaper().Result);
            Assert.Equal(Device.DeviceId, receipt.DeviceId());
            receipt.DisplaySum("TOTAL", 12.5m);
            receipt.PrintText("Thank you");
            receipt.PrintShoppingCartList(Bill());
            Assert.Equal("0", receipt.getLastUidOkpDid()[2]);
            // After the printing calls above, the device reports the drawer as open.
            Assert.True(receipt.GetDeviceStatus().Result.DrawerisOpen);

            // DayClose returns 0 and advances the last Z number from 12 to 13.
            Assert.Equal(0, receipt.DayClose());
            Assert.Equal(13, Client().ReadLastZNumber().LastZnumberValue);
        }

        [Fact]
        public void Printer_info_warns_near_the_end_of_the_fiscal_memory_and_day_close_throws_on_open_tables()
        {
            using var device = CitizenIIIDeviceCollection.Start(openTable: 2, lastZ: 1800);
            var receipt = new Receipt(Setting);

            // Near the end of the fiscal memory the status is a number, a '|' and a size ending in
            // GB.
            Assert.Matches(@"^50\|.+GB$", receipt.PrinterInfoCheckStatus());
            // Table 2 is still open, so closing the day throws instead of returning a code.
            Assert.Throws<ExistOpenTableException>(() => receipt.DayClose());
        }
    }
}
