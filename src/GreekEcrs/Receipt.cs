/*
 * Cleans every item name in the bill's goods table before printing. It then forwards receipts and
 * table operations to IcsMicroIII only when Setting.FiscalPrinterType is "ICSMicro" or
 * "AlgoBoxIII". For any other type, PrintReciept returns 0 and the table methods return null.
 */
using PublicLib;
using static PublicLib.ShardMethods;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Transactions;

namespace GreekEcrs {
    public class Receipt {

        public Receipt(setting setting) {
            Setting = setting;
            IcsMicroIII = new IcsMicroIII(setting);
        }

        private IcsMicroIII IcsMicroIII { get; set; }

        public setting Setting { get; }

        /// <summary>
        /// Names are rewritten in place in the bill's rows, even when the printer type does not
        /// match. Listed symbols are stripped, so "12#Cola" becomes "12Cola". A name with leading
        /// digits and under 23 characters is prefixed: "ΕΙΔΗ 12Cola". A longer name with a space
        /// keeps the text from its first space, space included. Without a space, every occurrence
        /// of the leading digit run is removed. Any result under 5 characters gets the prefix too.
        /// </summary>
        public int PrintReciept(ref BillInfo bill, bool MergeItems, string Signature = "", bool updateNumbers = true) {
            var numbersRegex = new Regex(@"^\d+");
            var unwantedCharactersRegex = new Regex(@"[-#/\\@$%\^&!*()']+");

            foreach (DataRow row in bill.get_GoodsListForStore(bill.isWipe).Rows) {
                string name = ShardMethods.FormatNazov(row["nazov"].ToString());

                MatchCollection unwantedCharacters = unwantedCharactersRegex.Matches(name);
                if (unwantedCharacters.Count > 0) {
                    foreach (Match match in unwantedCharacters) {
                        name = name.Replace(match.Value, string.Empty);
                    }
                }

                Match leadingDigits = numbersRegex.Match(name);
                if (leadingDigits.Success) {
                    if (name.Length < 23) {
                        name = "ΕΙΔΗ " + name;
                    } else if (name.Contains(" ")) {
                        name = name.Substring(name.IndexOf(" "));
                    } else {
                        name = name.Replace(leadingDigits.Value, string.Empty);
                    }
                }

                if (name.Length < 5) {
                    name = "ΕΙΔΗ " + name;
                }

                row["nazov"] = name;
            }
            // string.Equals here is ordinal and case-sensitive, so only these exact spellings
            // forward.
            if (Setting.FiscalPrinterType.Equals("ICSMicro") || Setting.FiscalPrinterType.Equals("AlgoBoxIII")) {
                return IcsMicroIII.PrintReciept(ref bill, MergeItems, Signature, updateNumbers);
            }
            return 0;
        }

        #region Restaurant

        public Dictionary<string, string> TableOrder(BillInfo bill, string TableName) {
            if (Setting.FiscalPrinterType.Equals("ICSMicro") || Setting.FiscalPrinterType.Equals("AlgoBoxIII")) {
                return IcsMicroIII.RestaurantOrder(bill, TableName);
            }
            return null;
        }

        public Dictionary<string, string> TableCancelOrder(string tableName, DataRow dr) {
            if (Setting.FiscalPrinterType.Equals("ICSMicro") || Setting.FiscalPrinterType.Equals("AlgoBoxIII")) {
                return IcsMicroIII.RestaurantCancelItem(tableName, dr);
            }
            return null;
        }

        public Dictionary<string, string> TableClose(string TableName, decimal Suma, BillInfo.Payways payways) {
            if (Setting.FiscalPrinterType.Equals("ICSMicro") || Setting.FiscalPrinterType.Equals("AlgoBoxIII")) {
                return IcsMicroIII.RestaurantCloseTable(TableName, Suma, payways);
            }
            return null;
        }

        public Dictionary<string, string> TableClose(BillInfo bill, string TableName) {
            if (Setting.FiscalPrinterType.Equals("ICSMicro") || Setting.FiscalPrinterType.Equals("AlgoBoxIII")) {
                return IcsMicroIII.RestaurantCloseTable(bill, TableName);
            }
            return null;
        }

        #endregion Restaurant
    }
}
