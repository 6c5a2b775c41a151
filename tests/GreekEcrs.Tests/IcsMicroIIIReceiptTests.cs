/*
 * Runs GreekEcrs.Receipt against an ICS Micro III device that watches a command file in a new
 * temporary folder. The device records each command file it takes as an array of lines in
 * Commands. xUnit builds a new instance per test, so each test gets its own folder, device and
 * setting, and Dispose stops the device. Print checks that a receipt wrote exactly one command and
 * returns its lines for direct comparison. The table tests read the register's totals back as
 * dictionaries, and two timing tests check the error codes for a missing folder and for a reply
 * that stays short or unreadable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PublicLib;
using Xunit;
using Device = IcsMicroIIIDevice.IcsMicroIIIDevice;

namespace GreekEcrs.Tests
{
    /// <summary>
    /// GreekEcrs.Receipt against the ICS Micro III stand-in on a temporary folder.
    /// </summary>
    public class IcsMicroIIIReceiptTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the folder exists before the device
        /// starts watching commandFile.
        /// </summary>
        private readonly string commandFile = Path.Combine(Directory.CreateTempSubdirectory("ics").FullName, "ecr.txt");
        private readonly Device device;
        private readonly setting setting;

        public IcsMicroIIIReceiptTests()
        {
            device = new Device(commandFile);
            device.Start();
            // Each line of Footer becomes its own "foo" line in the command; DPH lists the VAT
            // rates.
            setting = new setting { FiscalPrinterType = "AlgoBoxIII", VarosTMAddress = commandFile, DPH = new[] { 6m, 13m, 24m }, Footer = "Thank you" + Environment.NewLine + "See you" };
        }

        public void Dispose() => device.Dispose();

        /// <summary>
        /// Cola 2 x 2.50 sold at 2.00, water 1 x 1.00 in its own packaging, a 0.50 discount.
        /// </summary>
        private BillInfo Bill(BillInfo.Payways payway)
        {
            // Prijem 4.5 is the total: cola 4.00 plus water 1.00 less the 0.50 discount. Hotovost
            // 2 is the cash part of a split payment, and TotalDokladNumber shows up in the tag
            // line as Lianiki#17.
            var bill = new BillInfo(setting) { Payway = payway, Prijem = 4.5m, Hotovost = 2m, TotalDokladNumber = 17 };
            var goods = bill.get_GoodsListForStore(bill.isWipe);
            goods.Rows.Add(1, "D1", "5201", "12 Cola!", 2.0, 2.5m, 2.5m, 2.5m, 2m, 4m, 24m, 3, false);
            goods.Rows.Add(2, "D1", "5202", "Water", 1.0, 1m, 1m, 1m, 1m, 1m, 13m, 2, true);
            goods.Rows.Add(3, "D1", "", "Discount", 1.0, 0m, 0m, 0m, -0.5m, -0.5m, 24m, 3, false);
            return bill;
        }

        private string[] Print(BillInfo bill, bool mergeItems)
        {
            // Counting commands first makes the returned command the one this print added; the
            // next assert fails if the print wrote none or more than one.
            int taken = device.Commands.Count;
            Assert.Equal(0, new Receipt(setting).PrintReciept(ref bill, mergeItems));
            Assert.Equal(taken + 1, device.Commands.Count);
            return device.Commands[taken];
        }

        [Fact]
        public void Prints_a_bill_with_cleaned_names_lines_footers_and_cash()
        {
            setting.ShowDiscountInReceipt = true;
            var lines = Print(Bill(BillInfo.Payways.Hotovost), false);

            // Each sold row becomes a "plu" line with code, name, quantity, unit price, VAT and
            // department, followed by a "mod" line for its discount: 2 x (2.50 - 2.00) gives -1,00
            // and water gives -0,00. The discount row becomes "dis" 0,50, and cash pays the 4,50
            // total as payway 1.
            Assert.Equal(new[]
            {
                "\"resFile:\" output.prn",
                "\"tag:\" Lianiki#17",
                "\"foo\" Thank you",
                "\"foo\" See you",
                "\"plu\" 5201         ΕΙΔΗ 12 Cola                  2,000      2,50       24 3",
                "\"mod\" -1,00",
                "\"plu\" 5202         Water                         1,000      1,00       13 2",
                "\"mod\" -0,00",
                "\"dis\" 0,50",
                "\"to1\"  1      4,50"
            }, lines);
        }

        [Fact]
        public void Merged_items_give_one_line_per_VAT_rate_and_each_payway_its_payment_lines()
        {
            // Merging sums the lines per VAT rate and leaves the code blank. At 24%, cola 4.00
            // less the 0.50 discount gives 3.50; at 13%, water gives 1.00. The split payway pays
            // 2.00 in cash as payway 1 and the other 2.50 by card as payway 2.
            var split = Print(Bill(BillInfo.Payways.HotovostKarta), true);
            Assert.Equal(new[] { $"\"plu\" {"",13}{"ΕΙΔΗ",-27}   1,000      3,50       24 3", $"\"plu\" {"",13}{"ΕΙΔΗ",-27}   1,000      1,00       13 2" },
                split.Where(l => l.StartsWith("\"plu\"")));
            Assert.Equal(new[] { "\"to1\"  1      2,00", "\"to2\"  2      2,50" }, split.Where(l => l.StartsWith("\"to")));

            // A card alone pays the whole 4.50 as payway 2, while Bank writes no payment line.
            Assert.Equal("\"to1\"  2      4,50", Print(Bill(BillInfo.Payways.Karta), true).Last());
            Assert.DoesNotContain(Print(Bill(BillInfo.Payways.Bank), true), l => l.StartsWith("\"to"));
        }

        [Fact]
        public void Names_are_cleaned_for_any_register_and_only_the_two_types_print()
        {
            // With a different register type the names are still cleaned in the bill's rows, but
            // no command file is written and TableOrder returns null.
            setting.FiscalPrinterType = "Citizen";
            var bill = Bill(BillInfo.Payways.Hotovost);
            var goods = bill.get_GoodsListForStore(bill.isWipe);
            goods.Rows.Add(4, "D1", "", "1234567890 Extra virgin olive oil", 1.0, 9m, 9m, 9m, 9m, 9m, 13m, 2, false);
            goods.Rows.Add(5, "D1", "", "12345678901234567890123Oil", 1.0, 9m, 9m, 9m, 9m, 9m, 13m, 2, false);
            goods.Rows.Add(6, "D1", "", "(Tea)", 1.0, 1m, 1m, 1m, 1m, 1m, 13m, 2, false);

            Assert.Equal(0, new Receipt(setting).PrintReciept(ref bill, false));
            // The cleaned names as stored back in Nazov: "12 Cola!" loses the '!' and gains ΕΙΔΗ,
            // a ten-digit prefix is dropped, 23 digits before "Oil" give "ΕΙΔΗ Oil", and the
            // parentheses round Tea go.
            Assert.Equal(new[] { "ΕΙΔΗ 12 Cola", "Water", "Discount", " Extra virgin olive oil", "ΕΙΔΗ Oil", "ΕΙΔΗ Tea" },
                goods.Rows.Cast<DataRow>().Select(r => r["Nazov"]));
            Assert.False(File.Exists(commandFile));
            Assert.Null(new Receipt(setting).TableOrder(bill, "T1"));
        }

        [Fact]
        public void Print_gives_9401_after_10_seconds_when_the_folder_is_missing()
        {
            // The folder does not exist, so the command file cannot be written there.
            setting.VarosTMAddress = Path.Combine(Path.GetDirectoryName(commandFile), "missing", "ecr.txt");
            var bill = Bill(BillInfo.Payways.Hotovost);
            // ErrorLog.txt lives in the working directory; deleting it first means only this run's
            // entries are counted.
            File.Delete("ErrorLog.txt");
            var watch = Stopwatch.StartNew();

            // 9401 comes back after 10 to 15 seconds, with at least five logged failures to delete
            // the output file along the way.
            Assert.Equal(9401, new Receipt(setting).PrintReciept(ref bill, false));
            Assert.InRange(watch.Elapsed.TotalSeconds, 10, 15);
            Assert.True(File.ReadAllLines("ErrorLog.txt").Count(l => l.Contains("Failed to delete Output file")) >= 5);
        }

        [Fact]
        public void Table_orders_cancels_and_closes_return_the_register_totals()
        {
            var receipt = new Receipt(setting);
            var bill = Bill(BillInfo.Payways.Hotovost);
            var goods = bill.get_GoodsListForStore(bill.isWipe);

            // Ordering this bill puts 3.50 on T1 as order 1; each table command returns the
            // register's table total and an order id.
            Assert.Equal(new Dictionary<string, string> { { "Table Total Amount", "3.50" }, { "Order ID", "1" } }, receipt.TableOrder(bill, "T1"));
            // Cancelling a row subtracts it: removing the cola's 4.00 leaves -0.50, and removing
            // the -0.50 discount brings the total back to 0.00.
            Assert.Equal(new Dictionary<string, string> { { "Table Total Amount", "-0.50" }, { "Order ID", "2" } }, receipt.TableCancelOrder("T1", goods.Rows[0]));
            Assert.Equal("0.00", receipt.TableCancelOrder("T1", goods.Rows[2])["Table Total Amount"]);
            receipt.TableOrder(bill, "T1");
            Assert.Equal(new Dictionary<string, string> { { "Table Total Amount", "3.50" }, { "Order ID", "4" } }, receipt.TableClose("T1", 3.5m, BillInfo.Payways.Karta));
            // A close by amount and payway writes a command whose lines name the table with "to".
            Assert.Contains("\"to\" T1", device.Commands.Last());

            receipt.TableOrder(bill, "T2");
            // Closing with the bill ends the command with the cash line for the 4.50 received.
            // Ordering on T2 again then starts from the new order's 3.50 instead of adding to the
            // closed total.
            Assert.Equal("3.50", receipt.TableClose(bill, "T2")["Table Total Amount"]);
            Assert.Equal($"\"to1\"  1{4.5m,10:N2}", device.Commands.Last().Last());
            Assert.Equal("3.50", receipt.TableOrder(bill, "T2")["Table Total Amount"]);
        }

        [Fact]
        public async Task Table_order_gives_9402_after_300_seconds_when_the_reply_stays_short_or_unreadable()
        {
            // One reply gives the status and two amounts on a single line; the other reports busy.
            var orders = new[] { "recStatus = open;3.50;0.00", "recStatus = busy\r\nreceipt = 0\r\nexitcode = 1" }.Select(async reply =>
            {
                // Each order gets its own folder and setting, so the two can run side by side.
                var file = Path.Combine(Directory.CreateTempSubdirectory("ics").FullName, "ecr.txt");
                var other = new setting { FiscalPrinterType = "AlgoBoxIII", VarosTMAddress = file, DPH = setting.DPH };
                var order = Task.Run(() => new Receipt(other).TableOrder(Bill(BillInfo.Payways.Hotovost), "T1"));
                // Polling every 100 ms until the command file appears marks when to answer; the
                // reply is written as output.prn next to it.
                while (!File.Exists(file))
                {
                    await Task.Delay(100);
                }
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), "output.prn"), "resFile = output.prn\r\n" + reply + "\r\n");
                var result = await order;
                // The command file is removed even though the reply failed.
                Assert.False(File.Exists(file));
                return result["ErrorCode"];
            }).ToArray();

            var both = Task.WhenAll(orders);
            // Both orders run together under one 330-second bound, since each waits 300 seconds
            // before giving 9402.
            Assert.Same(both, await Task.WhenAny(both, Task.Delay(TimeSpan.FromSeconds(330))));
            Assert.Equal(new[] { "9402", "9402" }, both.Result);
        }
    }
}
