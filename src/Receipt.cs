/*
 * Wraps one CitizenIIIClient, aimed at the ElboxIP from the supplied setting, and turns BillInfo
 * bills into device commands. A sale is a sequence: PrintReciept sends each bill row as an item,
 * with a follow-up discount where needed, then SetPayment pays in cash, by card or by IRIS and
 * closes the receipt. Table orders reuse PrintReciept to book items on a table, and later close or
 * return them. ItemSaleResults is the only shared state. Most device replies count as successful
 * when they start with "00"; DayClose instead expects "OK".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GreekEcrs.CitizenIII.Exceptions;
using GreekEcrs.CitizenIII.Models;
using GreeceElbox;
using PublicLib;

namespace GreekEcrs.CitizenIII
{
    public class Receipt
    {
        /// <summary>
        /// The one client built in the constructor; every method below sends its commands through
        /// it.
        /// </summary>
        private CitizenIIIClient client { get; }
        /// <summary>
        /// Cleared at the start of each PrintReciept call, so it holds only that call's successful
        /// items. OpenTableOrder reads its count to decide whether a payment and close are needed.
        /// </summary>
        public List<ItemSaleResult> ItemSaleResults { get; set; } = new List<ItemSaleResult>();
        public setting Setting { get; }
        public GreeceElbox.Setting BoxSetting { get; }
        public string Ip { get; }

        public Receipt(setting Setting)
        {
            this.Setting = Setting;
            BoxSetting = new GreeceElbox.Setting(Setting);
            client = new CitizenIIIClient(BoxSetting.ElboxIP.ToString());
        }

        /// <summary>
        /// Computes 1850 minus the last Z number. Only when the result is below 60 does it also
        /// read free storage space. For example, a last Z of 1800 gives 50 and returns "50|"
        /// followed by the space reply. Otherwise it returns an empty string.
        /// </summary>
        public string PrinterInfoCheckStatus()
        {
            var lastzn = client.ReadLastZNumber();
            var rest = 1850 - lastzn.LastZnumberValue;
            if (rest < 60)
            {
                var diskinfo = client.ReadFreeSpaceOnStorage();
                return $"{rest}|{diskinfo}";
            }

            return string.Empty;
        }

        public async Task<DeviceStatus> GetDeviceStatus()
        {
            return Task.Run(() => client.ReadDeviceStatus()).Result;
        }

        public async Task<string> CutPaper()
        {
            return Task.Run(() => client.OpenDrawerCutPaper(OpenDrawerOptions.OpenDrawer)).Result;
        }

        /// <summary>
        /// Returns five entries, of which only two are filled. Index 2 holds the last receipt
        /// number, and index 3 holds the current local time in en-US format.
        /// </summary>
        public string[] getLastUidOkpDid()
        {
            var lastzn = client.ReadLastZNumber();
            return new[] { "", "", $"{lastzn.LastReceiptNumber}", DateTime.Now.ToString(CultureInfo.GetCultureInfo("en-US")), "" };
        }

        public string DeviceId() => client.ReadDeviceID();

        /// <summary>
        /// Sends two display lines, the label and then the sum in invariant N2. For example, 1234.5
        /// shows as "1,234.50".
        /// </summary>
        public void DisplaySum(string Type, decimal sum)
        {
            client.Displaymessage($"{Type}\r\n{sum.ToString("N2", CultureInfo.InvariantCulture)}");
        }

        /// <summary>
        /// Builds a plain-text purchase list and prints it as free text, not as a fiscal sale. Each
        /// row gives a numbered name line cut to 45 characters, a detail line and a blank line. The
        /// quantities are summed as float for the final total line.
        /// </summary>
        public void PrintShoppingCartList(BillInfo bill)
        {
            var receipt = new StringBuilder();
            receipt.AppendLine("*** ΜΗ ΦΟΡΟΛΟΓΙΚΗ ΑΠΟΔΕΙΞΗ ***");
            receipt.AppendLine("ΣΤΟΙΧΕΙΑ ΓΙΑ ΤΗΝ ΑΓΟΡΑ ΣΑΣ");
            receipt.Append("ΗΜΕΡΑ:").AppendLine(bill.CreatedTime.ToString("dd.MM.yyyy HH:mm"));
            receipt.AppendLine("- - - - - - - - - - - - - - - - - - - - - - - -");
            receipt.AppendLine("- - - - - - - - - - - - - - - - - - - - - - - -");
            var index = 0;
            var sumQ = 0f;

            foreach (DataRow g in bill.get_GoodsListForStore(bill.isWipe).Rows)
            {
                index++;
                sumQ += Convert.ToSingle(g["Mnozstvo"]);
                var name = ShardMethods.FormatNazov(g["Nazov"].ToString());
                receipt.AppendLine(string.Format("{0,-2} {1}", index,
                    name.Substring(0, Math.Min(name.Length, 45))));
                // Barcode is left-aligned in 13 columns and quantity right-aligned in 5, then "x".
                // Unit price is N2 in 10 columns and line sum N2 in 9, followed by the VAT rate as
                // N2 with "%".
                receipt.AppendLine(string.Format("   {0,-13}{1,5}x{2,10:N2}{3,9:N2} {4:N2}%", g["Barcode"].ToString().Trim(),
                    g["Mnozstvo"],
                    g["Cenapozlava"],
                    g["Suma"],
                    g["DPH"]));
                receipt.AppendLine();
            }

            receipt.AppendLine("- - - - - - - - - - - - - - - - - - - - - - - -");
            receipt.AppendLine(string.Format("ΠΟΣΟΤΗΤΑ:{0:N3}", sumQ));
            receipt.AppendLine(string.Format("ΣΥΝΟΛΟ:{0,11:N2} ΕΥΡΩ", bill.get_Billsuma(bill.isWipe)));
            receipt.AppendLine("      ΣΑΣ ΕΥΧΑΡΙΣΤΟΥΜΕ ΓΙΑ ΤΗΝ ΑΓΟΡΑ ΣΑΣ");
            client.PrintText(receipt.ToString());
        }

        public void PrintText(string text)
        {
            client.PrintText(text);
        }

        /// <summary>
        /// Closing needs a non-blank NickName, whose leading number is the table id; otherwise it
        /// returns "!9014". isReceipt is only logged. Bank keeps the payment type 0 and POS id 0,
        /// and any payway without its own case pays as Cash. Exceptions come back as their message
        /// text instead of being thrown.
        /// </summary>
        public string CloseTable(BillInfo bill)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(bill.NickName))
                    return "!9014";

                var tableId = GetTableIdFromNickName(bill.NickName);
                var isReceipt = string.IsNullOrWhiteSpace(bill.ThisFirmClient.FirmICDPH);
                Console.WriteLine("isReceipt:" + isReceipt);
                PaymentType posType = 0;
                var posId = 0;
                switch (bill.Payway)
                {
                    case BillInfo.Payways.Gnomio:
                        return "!9015";
                    case BillInfo.Payways.ExpressPos:
                        posId = getPosIdFromExpress(bill.PosId);
                        posType = PaymentType.Cards;
                        break;
                    case BillInfo.Payways.ExpressPos2:
                        posId = getPosIdFromExpress(bill.PosId);
                        posType = PaymentType.Cards;
                        break;
                    case BillInfo.Payways.ExpressIris:
                        posId = getPosIdFromExpress(bill.PosId);
                        posType = PaymentType.IRIS;
                        break;
                    case BillInfo.Payways.Bank:
                        break;
                    default:
                        posType = PaymentType.Cash;

                        break;
                }

                // Closure takes two steps, start then final. The final step only runs when the
                // start reply begins with "00". It returns "OK" on a "00" final reply, otherwise
                // the raw final reply.
                var res = client.StartClosureForTable(tableId, true);
                if (res.StartsWith("00"))
                {
                    var FinalStatus = client.FinalClosureForTable(tableId, true, posType, "", posId, decimal.Zero);
                    if (FinalStatus.StartsWith("00"))
                        return "OK";
                    return FinalStatus;
                }

                return $"Start Close Error: {res}";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Takes the part after the first '=' and drops its last character before parsing. For
        /// example, "a=12x" gives 12. If there is no '=', or the trimmed text is not a number, the
        /// result is 0.
        /// </summary>
        private int getPosIdFromExpress(string PosId)
        {
            var poss = PosId.Split('=');
            if (poss.Length >= 2)
            {
                int.TryParse(poss[1].Substring(0, poss[1].Length - 1), out var outid);
                return outid;
            }

            return 0;
        }

        /// <summary>
        /// Rows are sent in table order, one ItemSale each. The first unsuccessful sale throws
        /// ItemSaleUnSucessfullExceptpion with the device response code. Rows sent before it stay
        /// on the device. When the loop finishes it returns 0.
        /// </summary>
        public int PrintReciept(BillInfo bill, bool ForTableOrder = false)
        {
            ItemSaleResults.Clear();

            foreach (DataRow g in bill.get_GoodsListForStore(bill.isWipe).Rows)
            {
                // For table orders, rows whose primaryPackage is true are skipped. A null
                // primaryPackage counts as not set.
                if (ForTableOrder)
                    if (g["primaryPackage"] != DBNull.Value && Convert.ToBoolean(g["primaryPackage"]))
                        continue;
                try
                {
                    var price = Convert.ToDecimal(g["pcena"]);
                    // The unit price is the higher of pcena and povcena, with a null povcena read
                    // as 0. For example, pcena 8 and povcena 10 send 10.
                    var initprice = Convert.ToDecimal(g["povcena"] != DBNull.Value ? g["povcena"] ?? 0 : 0);
                    if (initprice > price)
                        price = initprice;
                    var name = ShardMethods.FormatNazov(g["nazov"].ToString());
                    var saleItem = new SaleItem
                    {
                        Barcode = g["barcode"].ToString(),
                        Description = Setting.ShowBarcode
                            ? $"{g["barcode"].ToString().Trim()} {name}"
                            : name,
                        Quantity = Convert.ToSingle(g["mnozstvo"]),
                        UnitPrice = price,
                        SalesType = SalesType.Merchandise,
                        DepartmentCode = GetDepartmentCodeByVatRate(Convert.ToSingle(g["DPH"])),
                        OperationCode = "S",
                        VatRate = Convert.ToDecimal(g["DPH"])
                    };
                    var res = client.ItemSale(saleItem);
                    if (res.IsSuccessful)
                    {
                        res.Doklad = g["Doklad"].ToString();
                        res.ItemId = int.Parse(g["Id"].ToString());
                        ItemSaleResults.Add(res);
                        // The difference to cenapozlava, times the quantity, is sent as a discount
                        // right after the item. For example, 2 at unit 10.00 and cenapozlava 8.00
                        // give 4.00 labelled "Εκπτωση 20%". None when cenapozlava is equal or higher.
                        var itemprice = Convert.ToDecimal(g["cenapozlava"]);
                        if (saleItem.UnitPrice > itemprice)
                            client.DiscountItem(new DiscountMarkUp
                            {
                                VatCode = saleItem.DepartmentCode.Value,
                                Description = $"Εκπτωση {((saleItem.UnitPrice - itemprice) / saleItem.UnitPrice * 100):N0}%",
                                Amount = (saleItem.UnitPrice - itemprice) * (decimal)saleItem.Quantity,
                                Type = DiscountMarkUpType.DiscountInSales
                            });
                    }
                    else
                    {
                        throw new ItemSaleUnSucessfullExceptpion(res.ResponseCode);
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }

            return 0;
        }

        /// <summary>
        /// The bill must already have its items on an open receipt. A null return means the receipt
        /// was closed. With Naxtoi, Prijem is paid in cash; if the device reports the payment
        /// finished with no balance left, the receipt is closed, otherwise the payment result is
        /// returned and no close is sent.
        /// </summary>
        public PaymentResult SetPayment(BillInfo bill)
        {
            try
            {
                if (bill.Payway == BillInfo.Payways.Naxtoi)
                {
                    var pa = new Payment
                    {
                        Amount = bill.Prijem,
                        Description = "ΜΕΤΡΗΤΑ",
                        Type = PaymentType.Cash
                    };
                    var res = client.Payment(pa);
                    if (res.PaymentStatus == LastPaymentStatus.PaymentFinished &&
                        res.BalanceToPay <= decimal.Zero)
                    {
                        client.CloseOrCancelTransaction(new CloseCancelTransaction
                        {
                            Type = CloseCancelTransactionType.CloseOpenReceipt
                        });
                        return null;
                    }

                    return res;
                }

                // Any cash part (Prijem above zero) is paid first. The POS payment then follows
                // with amount zero, as IRIS for ExpressIris and as card otherwise. If it does not
                // finish with zero or negative balance, EftPosPaymentUnsucessfullException carries
                // the terminal's error text.
                if (bill.Prijem > decimal.Zero)
                {
                    var pa = new Payment
                    {
                        Amount = bill.Prijem,
                        Description = "ΜΕΤΡΗΤΑ",
                        Type = PaymentType.Cash
                    };
                    client.Payment(pa);
                }

                Console.WriteLine("Start PosPaymentProcess");
                var resp = PosPaymentProcess(bill.Payway == BillInfo.Payways.ExpressIris ? "IRIS" : "ΚΑΡΤΑ",
                    getPosIdFromExpress(bill.PosId),
                    bill.Payway == BillInfo.Payways.ExpressIris ? PaymentType.IRIS : PaymentType.Cards,
                    decimal.Zero);

                if (resp.PaymentStatus == LastPaymentStatus.PaymentFinished && resp.BalanceToPay <= decimal.Zero)
                {
                    client.CloseOrCancelTransaction(new CloseCancelTransaction
                    {
                        Type = CloseCancelTransactionType.CloseOpenReceipt
                    });
                    return null;
                }

                throw new EftPosPaymentUnsucessfullException(resp.ErrorDescription);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends one purchase payment to the given EFT POS. If the client reports the payment as
        /// still in progress, it polls the last EFT POS status once a second for up to 30 seconds.
        /// Polling returns on a finished zero-balance result or on any status other than in
        /// progress. Otherwise it throws EftPosTimeOutException.
        /// </summary>
        private PaymentResult PosPaymentProcess(string Description, int EftPosId, PaymentType PaymentType, decimal Amount)
        {
            var payment = new Payment
                {
                    Description = Description,
                    EftPosId = EftPosId,
                    Type = PaymentType,
                    EftPosTransactionType = EftPosTransactionType.Purchase,
                    Amount = Amount
                }
                ;
            Console.WriteLine(payment.ToString());
            try
            {
                return client.Payment(payment);
            }
            catch (EftPosPaymentInProgressException ex)
            {
                var sw = new Stopwatch();
                sw.Start();
                while (sw.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Thread.Sleep(1000);
                    var res = client.Payment(new Payment
                    {
                        Amount = 0,
                        Type = PaymentType.LastEftPosStatu,
                        Description = " "
                    });
                    if (res.PaymentStatus == LastPaymentStatus.PaymentFinished && res.BalanceToPay == 0)
                    {
                        return res;
                    }

                    if (res.PaymentStatus != LastPaymentStatus.PaymentInProgress) return res;
                }

                sw.Stop();
                throw new EftPosTimeOutException(string.Format("Time out after {0} Seconds", sw.Elapsed.TotalSeconds));
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The table id comes from the nickname, and the table is opened first; a reply not
        /// starting with "00" throws UnableOpenTableException with that reply. Rows other than
        /// primary packages are sold. If at least one sold, a zero cash payment labelled "Temp" is
        /// sent. The receipt is closed only when that payment reports finished with zero balance.
        /// </summary>
        public int OpenTableOrder(BillInfo bill)
        {
            var tableId = GetTableIdFromNickName(bill.NickName);
            var res = client.OpenTable(tableId);
            if (res.StartsWith("00"))
            {
                try
                {
                    if (PrintReciept(bill, true) == 0)
                    {
                        if (ItemSaleResults.Count > 0)
                        {
                            var paymentstatus = client.Payment(new Payment
                            {
                                Amount = decimal.Zero,
                                Description = "Temp",
                                Type = PaymentType.Cash
                            });
                            if (paymentstatus.PaymentStatus == LastPaymentStatus.PaymentFinished
                                && paymentstatus.BalanceToPay == 0)
                                client.CloseOrCancelTransaction(new CloseCancelTransaction
                                {
                                    Type = CloseCancelTransactionType.CloseOpenReceipt
                                });
                        }

                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }

            throw new UnableOpenTableException(res);
        }

        /// <summary>
        /// A non-zero ItemLineId sets the item-line flag. With OrderId and ItemLineId both zero,
        /// the whole-table flag is set instead. The table is opened first, and that reply is only
        /// logged.
        /// </summary>
        public int DeleteItemInTableOrder(string NickName, int OrderId = 0, int ItemLineId = 0)
        {
            int tableid = 0;
            try
            {
                tableid = GetTableIdFromNickName(NickName);
            }
            catch (Exception ex)
            {
                throw;
            }

            try
            {
                Console.WriteLine(client.OpenTable(tableid));
                var res = client.StartReturnTransaction(tableid, OrderId, ItemLineId != 0,
                    OrderId == 0 && ItemLineId == 0, ItemLineId);
                Console.WriteLine(res);
                if (res.StartsWith("00"))
                {
                    // After a return of a specific order or line, the table status is read. If no
                    // orders and a zero total remain, the table is closed as a cash payment of
                    // zero. A whole-table return skips this check.
                    if (OrderId + ItemLineId > 0)
                    {
                        var tabstatus = client.ReadOpenTableStatus(tableid);
                        Console.WriteLine(tabstatus.ToString());
                        if (tabstatus.OrdersCount == 0 && tabstatus.TotalAmount == 0)
                        {
                            client.StartClosureForTable(tableid, true);
                            client.FinalClosureForTable(tableid, true, PaymentType.Cash, "", 0, decimal.Zero);
                        }
                    }

                    return 0;
                }

                throw new InvalidOperationException(res);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Parses the text before the first '-', so "12-Bar" gives 12. A non-numeric prefix yields
        /// 0.
        /// </summary>
        private int GetTableIdFromNickName(string NickName)
        {
            int.TryParse(NickName.Split('-')[0], out var tableid);
            return tableid;
        }

        /// <summary>
        /// Maps VAT rates to department codes in pairs: 24 and 17 to 3, 13 and 9 to 2, 6 and 4 to
        /// 1. Rate 36 maps to 4 and 0 maps to 5. Any other rate, such as 10, falls back to 3.
        /// </summary>
        private int GetDepartmentCodeByVatRate(float DPHRate)
        {
            switch (DPHRate)
            {
                case 24: return 3;
                case 13: return 2;
                case 6: return 1;
                case 36: return 4;
                case 0: return 5;
                case 17: return 3;
                case 9: return 2;
                case 4: return 1;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Returns 0 only when the device answers exactly "OK". Any other reply is thrown as
        /// InvalidOperationException.
        /// </summary>
        public int DayClose()
        {
            try
            {
                var res = client.DayClose("");
                if (res.Equals("OK"))
                    return 0;

                throw new InvalidOperationException(res);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Acts only when a receipt is open. If that receipt is not yet in payment, a zero cash
        /// payment is sent before the cancel command. With no open receipt nothing is sent, and it
        /// still returns 0.
        /// </summary>
        public int CancelTransaction()
        {
            try
            {
                var device = client.ReadDeviceStatus();
                if (device.TransactionReceiptIsOpen)
                {
                    if (device.TransactionInPayment == false)
                        client.Payment(new Payment
                        {
                            Amount = decimal.Zero,
                            Description = "Test Payment",
                            Type = PaymentType.Cash
                        });
                    client.CloseOrCancelTransaction(new CloseCancelTransaction
                    {
                        Type = CloseCancelTransactionType.CancelOpenReceipt
                    });
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
