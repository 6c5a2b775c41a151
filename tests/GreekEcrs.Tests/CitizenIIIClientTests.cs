using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GreekEcrs.CitizenIII;
using GreekEcrs.CitizenIII.Exceptions;
using GreekEcrs.CitizenIII.Models;
using Xunit;
using Device = CitizenIIIDevice.CitizenIIIDevice;

namespace GreekEcrs.Tests
{
    /// <summary>
    /// The console program and CitizenIIIClient against the Citizen III stand-in.
    /// </summary>
    [Collection("Citizen III device")]
    public class CitizenIIIClientTests
    {
        /// <summary>
        /// Passes only the host, so the client picks its own port; compare the settings path in
        /// Connects_by_address_and_by_the_point_of_sale_settings, which names 9101 explicitly.
        /// </summary>
        private static CitizenIIIClient Connect() => new CitizenIIIClient("127.0.0.1");

        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder on each call. A drain or day
        /// close therefore starts from an empty folder and cannot pick up files from another test.
        /// </summary>
        private static string TempFolder() => Directory.CreateTempSubdirectory("citizen").FullName;

        [Fact]
        public void Console_program_final_closes_table_1_and_prints_each_reply()
        {
            using var device = CitizenIIIDeviceCollection.Start(openTable: 1);
            var output = new StringWriter();
            var console = Console.Out;
            // The StringWriter is wrapped so that writes coming from more than one thread are
            // serialized rather than interleaved.
            Console.SetOut(TextWriter.Synchronized(output));
            // Gives the program a single empty input line, so a Console.ReadLine it makes returns
            // at once instead of blocking the test.
            Console.SetIn(new StringReader(Environment.NewLine));
            try
            {
                // Main is static and non-public, so it is found by reflection and invoked with the
                // argument array wrapped as the single parameter. If the name or binding flags
                // stop matching, GetMethod returns null and Invoke fails with a
                // NullReferenceException.
                var main = Assembly.Load("CitizenIII").GetType("CitizenIII.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                main.Invoke(null, new object[] { new[] { "127.0.0.1" } });
            }
            finally
            {
                // Restores the real console writer even when Main throws, so later tests do not
                // write into this StringWriter.
                Console.SetOut(console);
            }

            Assert.Contains("ReadDeviceStatus:", output.ToString());
            Assert.Contains("00/00/02/1/5.00", output.ToString());
            var client = Connect();
            // A separate client reads the device after the program has exited. Table 1, opened by
            // Start, must now be closed, and closing it must have produced receipt number 1.
            Assert.True(client.ReadOpenTableStatus(1).IsClosed);
            Assert.Equal(1, client.ReadLastZNumber().LastReceiptNumber);
            client.Dispose();
        }

        [Fact]
        public void Connects_by_address_and_by_the_point_of_sale_settings()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var setting = new PublicLib.setting { VarosTMAddress = "127.0.0.1:9101" };
            var bySettings = new CitizenIIIClient(setting, new GreeceElbox.Setting(setting));
            var byAddress = Connect();

            Assert.Equal(Device.DeviceId, bySettings.ReadDeviceID());
            Assert.Equal(Device.DeviceId, byAddress.ReadDeviceID());
            Assert.Equal(9101, bySettings.Protocal.Port);
            bySettings.Dispose();
            byAddress.Dispose();
        }

        [Fact]
        public void Reads_the_device_information()
        {
            using var device = CitizenIIIDeviceCollection.Start(lastZ: 41);
            var client = Connect();

            Assert.StartsWith("00/", client.ReadHeader());
            Assert.StartsWith("00/", client.ReadTime());
            Assert.StartsWith("00/", client.ReadVersion());
            Assert.Equal(Device.DeviceId, client.ReadDeviceID());
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            Assert.Equal("00/00/00/0/0.00/0.00/0.00/0.00", client.ReadDailyTotals());
            Assert.Equal("00/00/00/6/13/24/36/0", client.ReadVatRates());
            Assert.Equal(41, client.ReadLastZNumber().LastZnumberValue);
            Assert.StartsWith("00/00/00/41/0/", client.ReadLastZNumberAndDateTime());
            Assert.EndsWith("GB", client.ReadFreeSpaceOnStorage());
            Assert.StartsWith("00/", client.ReadFoot());
            Assert.Equal("CASH 1", client.ReadParameters().EcrDescription);
            Assert.Equal("00/00/00/0/0.00/0.00/0.00", client.ReadTransactionTotals());
            Assert.Equal("00/00/00/000000000", client.ReadOwnerTIN());
            Assert.False(client.ReadGSISSetting().ActivateGSIS);
            Assert.Equal(9101, client.ReadEthernetSetting().PortNumber);
            client.Dispose();
        }

        [Fact]
        public void Writes_the_customer_display()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            // The display commands only check that the reply starts with "00/"; nothing here reads
            // the display back.
            Assert.StartsWith("00/", client.Displaymessage("TOTAL\r\n12.50"));
            Assert.StartsWith("00/", client.SetCustomerDisplayMessage(new CustomerDisplaySetting { AdvertisingMessage = "Welcome", EnableAdvertisingMessage = true }));
            Assert.StartsWith("00/", client.SetCustomerDisplayMessage(new CustomerDisplaySetting { ShowDateTimeRatherThanMessage = true }));
            client.Dispose();
        }

        [Fact]
        public void Prints_text_feeds_and_opens_the_drawer()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            Assert.StartsWith("00/", client.PrintText("line 1\r\nline 2"));
            Assert.StartsWith("00/", client.FeedLine(2));
            client.OpenDrawerCutPaper(OpenDrawerOptions.OpenDrawer);
            // OpenDrawerCutPaper returns no checked value, so its effect is verified through the
            // drawer flag in the device status.
            Assert.True(client.ReadDeviceStatus().DrawerisOpen);
            client.Dispose();
        }

        [Fact]
        public void Sells_discounts_voids_pays_and_closes_a_receipt()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            // 2 × 1234.5 gives a line of 2469.00. The first sale on an empty receipt is expected
            // to get line id 1.
            var sale = client.ItemSale(new SaleItem { OperationCode = "S", Description = "Coffee", Quantity = 2, UnitPrice = 1234.5m, DepartmentCode = 3, VatRate = 24, SalesType = SalesType.Merchandise });
            Assert.True(sale.IsSuccessful);
            Assert.Equal(1, sale.ItemLineId);
            client.DiscountItem(new DiscountMarkUp { Type = DiscountMarkUpType.DiscountInSales, VatCode = 3, Description = "Discount", Amount = 9 });
            client.ItemSale(new SaleItem { OperationCode = "S", Description = "Wrong", Quantity = 1, UnitPrice = 5, DepartmentCode = 3, VatRate = 24 });
            client.VoidPreviousTransaction();
            // 2469 minus the 9 discount is 2460. The 5.00 sale was voided by
            // VoidPreviousTransaction, so it must not appear in the subtotal.
            Assert.EndsWith("/2460.00", client.SubtotalInReceipt());

            var partly = client.Payment(new Payment { Type = PaymentType.Cash, Description = "Cash", Amount = 60 });
            Assert.Equal(240000m, partly.BalanceToPay);
            Assert.Equal(LastPaymentStatus.PaymentInProgress, partly.PaymentStatus);
            // After the partial 60 cash payment is cancelled, the full 2460 alone must finish the
            // payment with nothing left to pay.
            client.CancelPayment();
            var paid = client.Payment(new Payment { Type = PaymentType.Cash, Description = "Cash", Amount = 2460 });
            Assert.Equal(LastPaymentStatus.PaymentFinished, paid.PaymentStatus);
            Assert.Equal(0m, paid.BalanceToPay);

            Assert.StartsWith("00/", client.CloseOrCancelTransaction(new CloseCancelTransaction { Type = CloseCancelTransactionType.CloseOpenReceipt }));
            Assert.Equal(1, client.ReadLastZNumber().LastReceiptNumber);
            // The stored receipt sits in a folder named for the day's Z number, padded to four
            // digits ("0001" when the last closed Z is 0), with the receipt number padded to six
            // digits.
            Assert.Contains("TOTAL 2460.00", File.ReadAllText(Path.Combine(@"C:\CITIZENIII", Device.DeviceId, "0001", Device.DeviceId + "_0001_000001_a.txt")));
            client.Dispose();
        }

        [Fact]
        public void Cash_in_is_closed_and_counted()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            Assert.StartsWith("00/", client.CashInOut(new CashInOut { Type = CashInOutType.CashIn, Amount = 50, Description = "Float" }));
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            Assert.Equal("00/00/02/1/0.00/0.00/50.00/0.00", client.ReadDailyTotals());
            client.Dispose();
        }

        [Fact]
        public void Drains_the_pending_files_under_the_folders_they_name()
        {
            using var device = CitizenIIIDeviceCollection.Start(openTable: 3);
            var client = Connect();
            var folder = TempFolder();
            client.CloseAllOpenTableWithCash();

            Assert.Equal("OK", client.ReadFlashMemoryQ(folder));
            var file = Path.Combine(folder, Device.DeviceId, "0001", Device.DeviceId + "_0001_000001_a.txt");
            var lines = File.ReadAllLines(file);
            Assert.Equal("TABLE 3 RECEIPT 1", lines[0]);
            Assert.Contains("CASH 5.00", lines);
            // A second drain into the same folder must return "OK" and leave the earlier file's
            // lines exactly as they were.
            Assert.Equal("OK", client.ReadFlashMemoryQ(folder));
            Assert.Equal(lines, File.ReadAllLines(file));

            // A device that has gone away fails the drain.
            device.Dispose();
            // The drain runs on a task so the test can bound its wait. Task.Wait rethrows a
            // failure wrapped in an AggregateException, which ThrowsAny accepts. A drain still
            // running after 10 seconds makes Wait return false without throwing, and the test then
            // fails.
            var drain = Task.Run(() => client.ReadFlashMemoryQ(folder));
            Assert.ThrowsAny<Exception>(() => drain.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void Prints_reports_and_closes_the_day()
        {
            using var device = CitizenIIIDeviceCollection.Start(lastZ: 7);
            var client = Connect();
            var folder = TempFolder();

            Assert.StartsWith("00/", client.XReport());
            Assert.Equal("OK", client.DayClose(folder));
            // Closing the day moves the last Z number from 7 to 8. The Z file is written under the
            // folder for Z 8, "0008", inside the temp folder passed to DayClose.
            Assert.Equal(8, client.ReadLastZNumber().LastZnumberValue);
            Assert.True(File.Exists(Path.Combine(folder, Device.DeviceId, "0008", Device.DeviceId + "_0008_z.txt")));
            Assert.StartsWith("00/", client.CheckDailyFlashDataTransfer());
            Assert.Equal("00/00/00/1", client.CopyOfLastZReport());
            Assert.Equal("00/00/00/1", client.FiscalReportBydate(DateTime.Today, DateTime.Today));
            Assert.Equal("00/00/00/0", client.FiscalReportByZNumber(1, 7));
            client.Dispose();
        }

        [Fact]
        public void Reads_a_stored_receipt_line_by_line()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();
            client.CashInOut(new CashInOut { Type = CashInOutType.CashOut, Amount = 20, Description = "Supplier" });

            // The cash-out above is the only document on this device, so it is stored as receipt
            // 1, which is the one selected for reading.
            client.SetReceiptNumberToReadFromFlashMemory(true, 1);
            client.StartReadReceiptFromFlashMemory();
            var lines = client.ReadReceiptFromFlashMemory().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal("CASHOUT 1", lines[0]);
            Assert.Contains("TOTAL 20.00", lines);
            // Blank lines are dropped by the split, so the count covers only the non-empty lines
            // of the stored cash-out.
            Assert.Equal(4, lines.Length);
            client.Dispose();
        }

        [Fact]
        public void Programs_the_device_and_reads_it_back()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            client.SetVatRate(new SetVatRate { VatA = 6, VatB = 13, VatC = 24, VatD = 17 });
            Assert.Equal("00/00/00/6/13/24/17/", client.ReadVatRates());
            client.SetParameters(new SetParameters { PrintDepartmentsOnXReport = false, PrintCategoriesOnZReport = true, EcrDescription = "BAR", MaxUnitPrice = 500 });
            var parameters = client.ReadParameters();
            Assert.Equal("BAR", parameters.EcrDescription);
            Assert.Equal(500m, parameters.MaxUnitPrice);
            Assert.False(parameters.PrintDepartmentsOnZReport);
            Assert.True(parameters.PrintCategoriesOnZReport);
            // EnableCutter is not among the values passed to SetParameters. The assertion expects
            // the device's existing setting to survive the write.
            Assert.True(parameters.EnableCutter);
            client.SetFooter("Thank you" + Environment.NewLine + "See you soon");
            Assert.Equal("00/00/00/1/Thank you/1/See you soon////////", client.ReadFoot());
            Assert.StartsWith("00/", client.SetCategory(new SetCategoryCommand { CategoryNumber = 1, CategoryName = "Drinks" }));
            Assert.StartsWith("00/", client.SetDepartments(new SetDepartmentsCommand { DepartmentNumber = 1, DepartmentName = "Bar", CategoryNubmer = 1 }));
            client.SetOwnerTIN("999888777");
            Assert.Equal("00/00/00/999888777", client.ReadOwnerTIN());
            // Re-reads the parameters after SetOwnerTIN to check that writing the TIN did not
            // reset the description set earlier.
            Assert.Equal("BAR", client.ReadParameters().EcrDescription);
            client.SetEthernet(new EthernetSetting { IpAddress = "127.0.0.2", PortNumber = 9102, GateWay = "127.0.0.1", Mask = "255.0.0.0", TcpProtocal = true });
            var ethernet = client.ReadEthernetSetting();
            Assert.Equal("127.0.0.2", ethernet.IpAddress);
            Assert.Equal(9102, ethernet.PortNumber);
            Assert.StartsWith("00/", client.ReturnToBaseMenu());
            client.Dispose();
        }

        [Fact]
        public void Talks_to_GSIS_through_the_device()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            client.GetAESKeyFromGSIS();
            // After the key request, the GSIS settings must hold a 32-character AES key.
            Assert.Equal(32, client.ReadGSISSetting().AESKey.Length);
            Assert.Equal("00/00/00/0", client.SendLastPendingZToGSIS());
            Assert.Equal("00/00/00/0", client.SendPendingZToGSIS());
            client.Dispose();
        }

        [Fact]
        public void Keeps_table_orders_and_moves_returns_and_closes_them()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            client.SetTable(5, true, "Terrace");
            Assert.Equal("Terrace", client.GetTableInfo(5).Description);
            client.OpenTable(5);
            var first = client.ItemSale(new SaleItem { OperationCode = "S", Description = "Beer", Quantity = 2, UnitPrice = 4, DepartmentCode = 3, VatRate = 24 });
            client.ItemSale(new SaleItem { OperationCode = "S", Description = "Salad", Quantity = 1, UnitPrice = 7, DepartmentCode = 2, VatRate = 13 });
            // A zero payment followed by a close, on a table opened with OpenTable, is expected to
            // store an order on the table rather than close a receipt. The next lines check the
            // order flag, that the table stays open and that it holds one order.
            client.Payment(new Payment { Type = PaymentType.Cash, Description = "Order", Amount = 0 });
            client.CloseOrCancelTransaction(new CloseCancelTransaction { Type = CloseCancelTransactionType.CloseOpenReceipt });
            Assert.True(first.IsRestaurantOrder);
            var status = client.ReadOpenTableStatus(5);
            Assert.False(status.IsClosed);
            Assert.Equal(1, status.OrdersCount);
            // 2 × 4 for the beers plus 1 × 7 for the salad gives the 15 asserted as the table's
            // total.
            Assert.Equal(15m, status.TotalAmount);

            var moved = client.StartTransferTable(5, 6, true);
            // Moving the table renumbers its orders, and GetNewNumers maps the old order number to
            // its new table and order number. After the move, table 5 is expected to be closed.
            var newOrder = moved.GetNewNumers(first.OrderNumber.ToString());
            Assert.Equal(6, newOrder.TableIndex);
            Assert.True(client.ReadOpenTableStatus(5).IsClosed);

            client.OpenTable(6);
            client.StartReturnTransaction(6, int.Parse(newOrder.OrderNumber), true, false, 1);
            Assert.Equal(7m, client.ReadOpenTableStatus(6).TotalAmount);
            Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
            Assert.StartsWith("00/00/02/1", client.ReportOpenTables(1, 10));
            Assert.StartsWith("00/", client.UnSelectOpenTable());

            client.StartClosureForTable(6, true);
            // The final closure reply carries 7.00, the amount table 6 held after the return.
            Assert.StartsWith("00/00/02/2/7.00", client.FinalClosureForTable(6, true, PaymentType.Cash, ""));
            Assert.True(client.ReadOpenTableStatus(6).IsClosed);
            client.OpenTable(8);
            // Only table 8 is open at this point, so closing all tables with cash covers just that
            // one.
            Assert.Equal("00/00/02/1", client.CloseAllOpenTableWithCash());
            client.Dispose();
        }

        [Fact]
        public void Programs_reads_and_deletes_an_EFTPOS_terminal()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            client.SetEftPos(new EftPosSet { CommandType = EftPosCommandType.ProgramEftPos, EftPosId = 2, EftPosType = EftPosType.LocalEftPos, ProtocalVariant = ProtocalVariant.Variant2, IpAddress = "127.0.0.1", TcpPort = 5000, TimeOut = 60, Description = "Bar terminal",
                EftPos11DigitsEcrId = DigitsEcrId.Eleven0Digits, UsageType = UsageType.POL1155, CustomData = CustomData.SendMcard_MIRIS });
            var read = client.ReadEftPosSetting(2);
            Assert.True(read.EftPosEnabled);
            Assert.Equal(5000, read.Port);
            Assert.Equal("Bar terminal", read.Description);
            Assert.Equal(ProtocalVariant.Variant2, read.ProtocalVariant);
            Assert.True(read.ActiveTransactions.Sale);
            Assert.Equal(DigitsEcrId.Eleven0Digits, read.EftPos11DigitsEcrId);
            Assert.Equal(UsageType.POL1155, read.UsageType);
            Assert.Equal(CustomData.SendMcard_MIRIS, read.CustomData);
            Assert.StartsWith("00/", client.CheckEftPosConnection(2));
            Assert.StartsWith("00/", client.LockUnlockCancelEftPosTransaction(2, true));
            Assert.StartsWith("00/", client.ResendAllEftPosTransaction(2));
            Assert.StartsWith("00/", client.SetEftPosForPol1155(2, true, false, "TID1", UsageType.POL1155));
            // Deletion is not accepted through SetEftPos; the client must throw ArgumentException,
            // and DelEftPosConnection below is the path that removes terminal 2.
            Assert.Throws<ArgumentException>(() => client.SetEftPos(new EftPosSet { CommandType = EftPosCommandType.DeleteEftPos, EftPosId = 2 }));

            client.DelEftPosConnection(2);
            Assert.False(client.ReadEftPosSetting(2).EftPosEnabled);
            client.Dispose();
        }

        [Fact]
        public void Device_error_codes_become_their_exceptions()
        {
            using var device = CitizenIIIDeviceCollection.Start(openTable: 4);
            var client = Connect();

            // C4: the closure opens the table and tries again.
            Assert.StartsWith("00/", client.StartClosureForTable(9, true));
            // Table 9 was not open before StartClosureForTable. It is expected to be open
            // afterwards rather than closed.
            Assert.False(client.ReadOpenTableStatus(9).IsClosed);

            // AA: open tables are reported and the day is not closed.
            Assert.Throws<ExistOpenTableException>(() => client.DayClose(TempFolder()));
            Assert.Equal(0, client.ReadLastZNumber().LastZnumberValue);

            // 9E: the card payment is in progress until the last-status poll answers it.
            client.SetEftPos(new EftPosSet { CommandType = EftPosCommandType.ProgramEftPos, EftPosId = 1, EftPosType = EftPosType.LocalEftPos, ProtocalVariant = ProtocalVariant.Variant1 });
            // Deselects the open table before selling, and nothing in this test then pays it to a
            // table.
            client.UnSelectOpenTable();
            client.ItemSale(new SaleItem { OperationCode = "S", Description = "Wine", Quantity = 1, UnitPrice = 18, DepartmentCode = 3, VatRate = 24 });
            Assert.Throws<EftPosPaymentInProgressException>(() => client.Payment(new Payment { Type = PaymentType.Cards, Description = "Card", EftPosId = 1 }));
            var card = client.Payment(new Payment { Type = PaymentType.LastEftPosStatu, Description = " " });
            // The single card payment detail reported by the last-status poll must equal the 18.00
            // wine sale.
            Assert.Equal(18m, Assert.Single(card.EftPosPaymentDetails).Amount);

            // An unknown code names itself.
            var error = Assert.Throws<AbnormalErrocodeException>(() => client.FinalClosureForTable(500, true, PaymentType.Cash, ""));
            // For an error code that has no dedicated exception, the test expects the code itself,
            // "AB", in the exception message.
            Assert.Contains("AB", error.Message);
            client.Dispose();
        }

        [Fact]
        public void Table_description_with_greek_letters_is_read_despite_the_checksum()
        {
            using var device = CitizenIIIDeviceCollection.Start();
            var client = Connect();

            client.SetTable(7, true, "Βεράντα", "Κήπος");
            var table = client.GetTableInfo(7);
            Assert.Equal("Βεράντα", table.Description);
            Assert.Equal("Κήπος", table.Comments);
            // The test expects this packet, sent by hand through Protocal.SendPacket, to fail with
            // AbnormalCheckSumException. GetTableInfo above, by contrast, must still return the
            // Greek description and comments.
            Assert.Throws<AbnormalCheckSumException>(() => client.Protocal.SendPacket("\"/1/7////"));
            client.Dispose();
        }
    }
}
