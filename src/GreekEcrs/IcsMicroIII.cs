/*
 * Builds text command files for a fiscal device that works through a shared folder: each command
 * is a set of quoted keyword lines written to the path in Setting.VarosTMAddress, and the reply is
 * read from output.prn in the same folder. SaleItem, Plu, Mod, Footers, Pay and AddPayment turn
 * items and payments into lines. PrintReciept builds a retail receipt and waits only until the
 * command file disappears. The restaurant methods build table orders, cancels and closes and hand
 * them to WriteToFile, which also waits for output.prn and parses it into a dictionary. Timeouts
 * come back as codes, 9401 when the old command file cannot be cleared within 10 s.
 */
using PublicLib;
using static PublicLib.ShardMethods;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace GreekEcrs {

    public class IcsMicroIII {

        /// <summary>
        /// The integer value is written into each payment line, so Null is 0, Cash 1, Card 2 and
        /// Check 3.
        /// </summary>
        public enum PaymentType {
            Null,
            Cash,
            Card,
            Check,
        }

        /// <summary>
        /// Supplies the DPH rate table, footer text, ShowDiscountInReceipt and the command file
        /// path used by every method here.
        /// </summary>
        public setting Setting { get; }

        /// <summary>
        /// Maps a rate to a group from 1 to 5. For example 13 gives 2, 24 gives 3 and 0 gives 5,
        /// and an unlisted rate such as 17 falls to 3. Decimal equality ignores scale, so 13 and
        /// 13.00 match the same case.
        /// </summary>
        private int GetVATType(decimal VATRate)
        {
            switch (VATRate)
            {
                case 0:
                    return 5;
                case 6.00m:
                    return 1;
                case 9.00m:
                    return 2;
                case 13.00m:
                    return 2;
                case 24.00m:
                    return 3;
                case 36.00m:
                    return 4;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Picks the flag at the end of a plu line. For groups 2 to 4, take-away adds 4: group 3
        /// gives 3 eat-in and 7 take-away. Group 1 ignores take-away, group 5 (no VAT) gives 0, and
        /// any other group gets the default 3 or 7.
        /// </summary>
        private int GetEatInOrTakeAwayFlag(int VatType, bool isTakeAway)
        {
            switch (VatType)
            {
                case 1:
                    return 1;
                case 2:
                    return isTakeAway ? 6 : 2;
                case 3:
                    return isTakeAway ? 7 : 3;
                case 4:
                    return isTakeAway ? 8 : 4;
                //NO VAT
                case 5:
                    return 0;
            }
            return isTakeAway ? 7 : 3;
        }

        public IcsMicroIII(PublicLib.setting setting)
        {
            Setting = setting;
        }

        /// <summary>
        /// Returns one or two lines for an item, or an empty string when mnozstvo is 0, which
        /// PrintReciept still appends as a blank line. A negative mnozstvo is checked first and
        /// becomes one mod for the whole line value: cenapozlava 2.50 and mnozstvo -2 give mod
        /// -5.00. Otherwise a negative cenapozlava becomes a dis line with its absolute unit price.
        /// </summary>
        public string SaleItem(Tovar tovar, bool IsTakeAway) {
            if (tovar.mnozstvo == 0) {
                return string.Empty;
            }
            else if (tovar.mnozstvo < 0) {
                return Mod(Math.Abs(tovar.cenapozlava * (decimal)tovar.mnozstvo));
            } else if (tovar.cenapozlava < 0) {
                return $"\"dis\" {Math.Abs(tovar.cenapozlava):N2}";
            }
            // With povcena 10, cena 10, cenapozlava 8 and mnozstvo 2, the price is not under 1
            // (10% of povcena), so this gives plu at 10 and mod -4.00. A cenapozlava under that
            // 10% mark, such as 0.50, is printed as it is with no mod.
            if (Setting.ShowDiscountInReceipt) {
                if (tovar.cenapozlava <= tovar.povcena) {
                    if (tovar.cenapozlava < tovar.povcena * 0.1m) {
                        return Plu(tovar, tovar.cenapozlava, IsTakeAway);
                    } else {
                        if (tovar.cenapozlava < tovar.cena) {
                            return Plu(tovar, tovar.cena, IsTakeAway) + "\r\n" + Mod((tovar.cena - tovar.cenapozlava) * (decimal)tovar.mnozstvo);
                        } else {
                            return Plu(tovar, tovar.povcena, IsTakeAway) + "\r\n" + Mod((tovar.povcena - tovar.cenapozlava) * (decimal)tovar.mnozstvo);
                        }
                    }

                } else {
                    // A price above povcena gets a mod only when it is under cena; otherwise it
                    // falls through to a plain plu.
                    if (tovar.cenapozlava < tovar.cena) {
                        return Plu(tovar, tovar.cena, IsTakeAway) + "\r\n" + Mod((tovar.cena - tovar.cenapozlava) * (decimal)tovar.mnozstvo);
                    }
                }
            }

            return Plu(tovar, tovar.cenapozlava, IsTakeAway);
        }

        /// <summary>
        /// The line is fixed width. The barcode is padded to 13, or a single space when blank.
        /// nazov is cut and padded to 27. mnozstvo takes 8 places with 3 decimals, the price 10
        /// with 2, the rate 9 with none, then the flag. DPHType is a 1-based index into
        /// Setting.DPH, so DPHType 2 reads DPH[1]. The N formats follow the current culture, which
        /// PrintReciept sets to el-GR while the restaurant methods leave it as it is.
        /// </summary>
        public string Plu(Tovar tovar, decimal usePrice, bool isTakeaway) {
            return $"\"plu\" {(string.IsNullOrWhiteSpace(tovar.barcode) ? " " : tovar.barcode.Trim()),-13}{tovar.nazov.Substring(0, Math.Min(tovar.nazov.Length, 27)),-27}{tovar.mnozstvo,8:N3}{usePrice,10:N2}{Setting.DPH[tovar.DPHType - 1],9:N0} {GetEatInOrTakeAwayFlag(GetVATType(Setting.DPH[tovar.DPHType - 1]), isTakeaway)}";
        }

        /// <summary>
        /// The caller passes the amount as a positive value, and the minus sign is added here.
        /// </summary>
        public string Mod(decimal DiscountAmount) {
            return $"\"mod\" -{DiscountAmount:N2}";
        }

        /// <summary>
        /// Splits on each character of Environment.NewLine and drops empty entries, so a CRLF pair
        /// leaves no blank footer. Each piece becomes a foo line ending in CRLF.
        /// </summary>
        public string Footers() {
            if (!string.IsNullOrWhiteSpace(Setting.Footer)) {
                var str = "";
                string[] footers = Setting.Footer.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < footers.Length; i++) {
                    str += "\"foo\" " + footers[i] + "\r\n";
                }
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// Pay(Card, 2, 12.5) under el-GR gives "to2", then the type right-aligned in 2 places,
        /// then 12,50 right-aligned in 10.
        /// </summary>
        public string Pay(PaymentType paymentType, int Id, decimal Amount) {
            return $"\"to{Id}\" {(int)paymentType,2}{Amount,10:N2}";
        }

        /// <summary>
        /// Sets the culture to el-GR for the current thread and everything it formats afterwards.
        /// Returns 0 once the device removes the command file, 9401 when the old command file is
        /// not cleared within 10 s, and 5 when the new one is still there after 60 s. The reply in
        /// output.prn is not read here.
        /// </summary>
        public int PrintReciept(ref BillInfo bill, bool MergeItems, string Signature = "", bool updateNumbers = true) {
            CultureInfo.CurrentCulture = new CultureInfo("el-GR", false);
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("\"resFile:\" output.prn");
            stringBuilder.AppendLine($"\"tag:\" Lianiki#{bill.TotalDokladNumber}");
            if (!string.IsNullOrWhiteSpace(Setting.Footer)) {
                stringBuilder.AppendLine(Footers());
            }

            if (MergeItems) {
                // Rows are grouped by their DPH value as a float key. Each entry holds the group's
                // DPHType and the summed Suma, so rows at rate 13 with Suma 4 and 6 print as one
                // item with mnozstvo 1 and price 10.00.
                var DPHGrouping = new Dictionary<float, decimal[]>();

                foreach (DataRow item in bill.get_GoodsListForStore(bill.isWipe).Rows) {
                    if (DPHGrouping.ContainsKey(Convert.ToSingle(item["DPH"]))) {
                        DPHGrouping[Convert.ToSingle(item["DPH"])][1] += Convert.ToDecimal(item["Suma"]);
                    } else {
                        DPHGrouping.Add(Convert.ToSingle(item["DPH"]), new[] { Convert.ToDecimal(item["DPHType"]), Convert.ToDecimal(item["Suma"]) });
                    }
                }

                foreach (var item in DPHGrouping) {
                    var tovar = new Tovar(true) { nazov = "ΕΙΔΗ", cenapozlava = item.Value[1], mnozstvo = 1, DPHType = Convert.ToInt32(item.Value[0]) };
                    stringBuilder.AppendLine(SaleItem(tovar, bill.IsTakeAway));
                }
            } else {
                foreach (DataRow item in bill.get_GoodsListForStore(bill.isWipe).Rows) {
                    var tovar = new Tovar(true);
                    bill.FillTovarWithRow(ref tovar, item);
                    stringBuilder.AppendLine(SaleItem(tovar, bill.IsTakeAway));
                }
            }

            AddPayment(bill, stringBuilder);

            // The stale output.prn is removed first so that a later reply in that folder belongs
            // to this command.
            var output = new FileInfo(Setting.VarosTMAddress);
            var outputFile = new FileInfo(Path.Combine(output.DirectoryName, "output.prn"));

            if (outputFile.Exists) {
                outputFile.Delete();
            }

            var sw = Stopwatch.StartNew();

            // Waits up to 10 s for the previous command file to go away and its folder to be
            // reachable, then returns 9401.
            do {
                try {
                    output.Delete();
                } catch (Exception ex) {
                    using (var el = new ErrorLoger()) {
                        el.Log("Failed to delete Output file", ex);
                    }
                    Thread.Sleep(1000);
                }
                //if there is net connectivity issues Microiii wouldnt delete the output file so
                //we wont waith forever
                if (sw.Elapsed > TimeSpan.FromSeconds(10)) {
                    return 9401;
                }
            } while (output.Exists || !output.Directory.Exists);


            // Bytes are written with Encoding.Default of the running platform, and the Greek text
            // in names depends on it.
            using (StreamWriter writer = new StreamWriter(output.FullName, false, Encoding.Default)) {
                writer.Write(stringBuilder.ToString());
                writer.Flush();
                writer.Close();
            }

            sw.Restart();
            // File.Exists is used rather than the FileInfo, whose Exists value is cached until
            // refreshed, so each 100 ms poll sees the current state.
            while (File.Exists(output.FullName)) {
                Thread.Sleep(100);
                if (sw.Elapsed > TimeSpan.FromSeconds(60)) {
                    return 5;
                }
            }
            sw.Stop();
            return 0;
        }

        /// <summary>
        /// Hotovost pays bill.Prijem in cash, and Karta pays the bill sum by card. HotovostKarta
        /// splits the bill: a sum of 30 with Hotovost 10 gives to1 cash 10 and to2 card 20. Any
        /// other Payway adds no payment line.
        /// </summary>
        private void AddPayment(BillInfo bill, StringBuilder stringBuilder) {
            if (bill.Payway == BillInfo.Payways.Hotovost) {
                stringBuilder.AppendLine(Pay(PaymentType.Cash, 1, bill.Prijem));
            } else if (bill.Payway == BillInfo.Payways.Karta) {
                stringBuilder.AppendLine(Pay(PaymentType.Card, 1, bill.get_Billsuma(bill.isWipe)));
            } else if (bill.Payway == BillInfo.Payways.HotovostKarta) {
                stringBuilder.AppendLine(Pay(PaymentType.Cash, 1, bill.Hotovost));
                stringBuilder.AppendLine(Pay(PaymentType.Card, 2, (bill.get_Billsuma(bill.isWipe) - bill.Hotovost)));
            }
        }

        /// <summary>
        /// Only rows whose primaryPackage is DBNull or false are sent, wrapped between tbo and tbc
        /// for the table. Returns null without writing anything when no row qualifies; otherwise it
        /// returns what WriteToFile parsed.
        /// </summary>
        public Dictionary<string, string> RestaurantOrder(BillInfo bill, string TableName) {
            TableName = FormatTableName(TableName);

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("\"resFile:\" output.prn");
            stringBuilder.AppendLine("\"tag:\" Table#" + TableName);
            stringBuilder.AppendLine("\"tbo\" " + TableName);
            var itemAdded = false;
            foreach (DataRow item in bill.get_GoodsListForStore(bill.isWipe).Rows) {
                if (item["primaryPackage"] == DBNull.Value || !Convert.ToBoolean(item["primaryPackage"])) {
                    var tovar = new Tovar(true);
                    bill.FillTovarWithRow(ref tovar, item);
                    // As in SaleItem, a sold price under cena goes out as plu at cena and a mod for
                    // the difference: cena 5, cenapozlava 4 and quantity 3 give plu at 5 and mod
                    // -3.00. A zero price lands in the "dis" branch as 0.00.
                    if (tovar.cenapozlava > 0) {
                        stringBuilder.AppendLine(Plu(tovar, Math.Max(tovar.cena, tovar.cenapozlava), bill.IsTakeAway));

                        if (tovar.cenapozlava < tovar.cena) {
                            stringBuilder.AppendLine(Mod((tovar.cena - tovar.cenapozlava) * (decimal)tovar.mnozstvo));
                        }
                    } else {
                        stringBuilder.AppendLine($"\"dis\" {Math.Abs(tovar.cenapozlava * (decimal)tovar.mnozstvo):N2}");
                    }

                    itemAdded = true;
                }
            }

            stringBuilder.AppendLine("\"tbc\" " + TableName);
            if (itemAdded) {
                return WriteToFile(stringBuilder);
            }
            return null;
        }

        /// <summary>
        /// Returns the name unchanged; every restaurant method passes the name through here first.
        /// </summary>
        private static string FormatTableName(string TableName) {
            return TableName;
        }

        /// <summary>
        /// Deletes any stale output.prn, retrying every 100 ms with no limit, then clears the old
        /// command file within 10 s or returns ErrorCode 9401. It writes and logs the command and
        /// then polls every 200 ms. The result holds "Table Total Amount" and "Order ID" when the
        /// reply carried them, and is empty if the command file vanished before a usable reply.
        /// </summary>
        private Dictionary<string, string> WriteToFile(StringBuilder stringBuilder) {
            if (File.Exists(Path.Combine(Path.GetDirectoryName(Setting.VarosTMAddress), "output.prn"))) {
                while (File.Exists(Path.Combine(Path.GetDirectoryName(Setting.VarosTMAddress), "output.prn"))) {
                    try {
                        Thread.Sleep(100);
                        File.Delete(Path.Combine(Path.GetDirectoryName(Setting.VarosTMAddress), "output.prn"));
                    } catch (Exception ex) {

                    }
                }
            }
            Stopwatch stopwatch = Stopwatch.StartNew();
            var returnedData = new Dictionary<string, string>();

            var output = new FileInfo(Setting.VarosTMAddress);
            while (output.Exists) {

                try {
                    output.Delete();
                } catch (Exception ex) {
                    using (var el = new ErrorLoger()) {
                        el.Log("Failed to delete Output file", ex);
                    }
                    Thread.Sleep(1000);
                }
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(10)) {
                    return new Dictionary<string, string>
                    {
                        { "ErrorCode","9401" }
                    };
                }
            }
            using (StreamWriter writer = new StreamWriter(Setting.VarosTMAddress, false, Encoding.Default)) {
                writer.Write(stringBuilder.ToString());
                writer.Flush();
                writer.Close();
            }


            stopwatch.Restart();

            using (var errorLogger = new ErrorLoger()) {
                errorLogger.Log(stringBuilder.ToString(), new Exception("Task:" + Setting.VarosTMAddress));

                // The loop ends once the command file is gone, either removed by the device or
                // deleted below when an exitcode line is read.
                while (File.Exists(Setting.VarosTMAddress)) {
                    Thread.Sleep(200);

                    // After 300 s the command file is deleted and 9402 returned, whatever output.prn
                    // holds. If that delete fails, the timer restarts and the wait goes on.
                    if (stopwatch.Elapsed > TimeSpan.FromSeconds(300)) {
                        try {
                            File.Delete(Setting.VarosTMAddress);
                            return new Dictionary<string, string>
                        {
                            { "ErrorCode","9402" }
                        };
                        } catch (Exception ex) {
                            stopwatch.Restart();
                        }
                    }
                    // A reply file still being written may throw on read, so the read is retried
                    // every 200 ms with no limit.
                    if (File.Exists(Path.Combine(Path.GetDirectoryName(Setting.VarosTMAddress), "output.prn"))) {
                        string Result;
                        while (true) {
                            try {
                                Result = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Setting.VarosTMAddress), "output.prn"));
                                break;
                            } catch (Exception ex) {
                                Thread.Sleep(200);
                            }
                        }
                        // Results are cleared on each pass so a partial earlier parse is not kept.
                        // A reply of three lines or fewer is taken as unfinished and read again on
                        // the next poll.
                        string[] lines = Result.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        returnedData.Clear();

                        if (lines.Length <= 3) {
                            continue;
                        }

                        try {
                            foreach (var line in lines) {
                                // Only the first matching line of each kind is used. recStatus
                                // gives its second ';' field, and a line "receipt = x,y,z" gives
                                // Order ID "z". A line with too few fields throws into the catch
                                // below. An exitcode line in any case deletes both files, which
                                // ends the outer loop.
                                if (line.StartsWith("recStatus =") && !returnedData.ContainsKey("Table Total Amount")) {
                                    returnedData.Add("Table Total Amount", line.Split(';')[1]);
                                } else if (line.StartsWith("receipt =") && !returnedData.ContainsKey("Order ID")) {
                                    returnedData.Add("Order ID", line.Split(',')[2]);
                                } else if (line.ToLower().StartsWith("exitcode")) {
                                    File.Delete(Setting.VarosTMAddress);
                                    File.Delete(Path.Combine(Path.GetDirectoryName(Setting.VarosTMAddress), "output.prn"));
                                    break;
                                }
                            }
                            errorLogger.Log(Result, new Exception("Output.prn content"));
                        } catch (Exception ex) {
                            // A reply that fails to parse is read again until the 300 s timeout.
                            continue;
                        }
                    }
                }
            }
            stopwatch.Stop();
            return returnedData;
        }

        /// <summary>
        /// The row is filled through a fresh BillInfo and its mnozstvo negated, so the single plu
        /// line carries a negative quantity at cenapozlava, always with the eat-in flag.
        /// </summary>
        public Dictionary<string, string> RestaurantCancelItem(string TableName, DataRow dr) {
            TableName = FormatTableName(TableName);
            BillInfo bi = new BillInfo(Setting);

            Tovar temp = new Tovar(true);

            bi.FillTovarWithRow(ref temp, dr);
            temp.mnozstvo = -(temp.mnozstvo);

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("\"resFile:\" output.prn");
            stringBuilder.AppendLine("\"tag:\" Table#" + TableName);
            stringBuilder.AppendLine("\"tbo\" " + TableName);
            stringBuilder.AppendLine(Plu(temp, temp.cenapozlava, false));
            stringBuilder.AppendLine("\"tbc\" " + TableName);

            return WriteToFile(stringBuilder);
        }

        /// <summary>
        /// Karta sends the whole Suma by card, and any other Payway sends it as cash. The table is
        /// closed with a final to line instead of tbc.
        /// </summary>
        public Dictionary<string, string> RestaurantCloseTable(string TableName, decimal Suma, BillInfo.Payways payways) {
            TableName = FormatTableName(TableName);
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("\"resFile:\" output.prn");
            stringBuilder.AppendLine("\"tag:\" Table#" + TableName);
            stringBuilder.AppendLine("\"tbo\" " + TableName);
            if (payways == BillInfo.Payways.Karta) {
                stringBuilder.AppendLine(Pay(PaymentType.Card, 1, Suma));
            } else {
                stringBuilder.AppendLine(Pay(PaymentType.Cash, 1, Suma));
            }
            stringBuilder.AppendLine("\"to\" " + TableName);
            return WriteToFile(stringBuilder);
        }

        /// <summary>
        /// Payment lines come from AddPayment. Unlike the overload above, no to or tbc line follows
        /// them.
        /// </summary>
        public Dictionary<string, string> RestaurantCloseTable(BillInfo bill, string TableName) {
            TableName = FormatTableName(TableName);

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("\"resFile:\" output.prn");
            stringBuilder.AppendLine("\"tag:\" Table#" + TableName);
            stringBuilder.AppendLine("\"tbo\" " + TableName);

            AddPayment(bill, stringBuilder);

            return WriteToFile(stringBuilder);
        }
    }
}
