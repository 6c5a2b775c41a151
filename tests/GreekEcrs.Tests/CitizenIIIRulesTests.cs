/*
 * Checks the Citizen III wire format without a device: the checksum, the extension methods that
 * parse replies into models, and the ToString builders that write commands. One test plays the
 * device itself over a loopback TcpListener. Replies are '/'-separated strings whose first field
 * is the reply code. Tests that handle amounts set CurrentCulture to el-GR, which writes decimals
 * with a comma, to show that amounts are still read and written with a point.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GreekEcrs.CitizenIII;
using GreekEcrs.CitizenIII.Extensions;
using GreekEcrs.CitizenIII.Models;
using Xunit;

namespace GreekEcrs.Tests
{
    /// <summary>
    /// The rules of the Citizen III wire format: checksum, reply parsers and command builders.
    /// </summary>
    public class CitizenIIIRulesTests
    {
        [Fact]
        public void Checksum_wraps_at_a_byte_then_keeps_the_remainder_by_100()
        {
            // 200 + 100 = 300 wraps in a byte to 44, and 44 % 100 is 44. 255 + 255 = 510 wraps to
            // 254, giving 54. 99 + 1 = 100 gives 0, as does the empty sum.
            Assert.Equal(44, CitizenIIIProtocal.CalcChecksum(new byte[] { 200, 100 }));
            Assert.Equal(54, CitizenIIIProtocal.CalcChecksum(new byte[] { 255, 255 }));
            Assert.Equal(0, CitizenIIIProtocal.CalcChecksum(new byte[] { 99, 1 }));
            Assert.Equal(0, CitizenIIIProtocal.CalcChecksum(new byte[0]));
        }

        [Fact]
        public async Task Reply_of_exactly_1024_bytes_ends_at_the_receive_timeout()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the protocol object.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var protocal = new CitizenIIIProtocal("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using var device = listener.AcceptSocket();
            // "00/" plus 1018 characters, then "/" and a two-digit checksum, makes a reply of
            // exactly 1024 bytes.
            var content = "00/" + new string('A', 1018);
            // SendPacket blocks until it has read the reply, so it runs on another task while this
            // thread takes the command and answers it.
            var send = Task.Run(() => protocal.SendPacket("h"));
            device.Receive(new byte[64]);
            device.Send(Encoding.ASCII.GetBytes(content + "/" + CitizenIIIProtocal.CalcChecksum(Encoding.ASCII.GetBytes(content + "/")).ToString("D2")));

            // The 90-second delay only bounds the wait; the send has to end on its own receive
            // timeout first.
            Assert.Same(send, await Task.WhenAny(send, Task.Delay(TimeSpan.FromSeconds(90))));
            await send;
            // The stored response drops the trailing '/' and checksum but keeps the reply code.
            Assert.Equal(content, protocal.CitizenIIIResponse);
            listener.Stop();
        }

        [Fact]
        public void Device_status_reads_the_bits_of_both_status_bytes()
        {
            // The two status bytes follow the reply code; five flags come out set and three clear.
            var status = "00/05/86".toDeviceStatus();

            Assert.True(status.DeviceBusy);
            Assert.True(status.PrinterPaperEnd);
            Assert.False(status.FatalError);
            Assert.False(status.DrawerisOpen);
            Assert.True(status.DayIsOpen);
            Assert.True(status.TransactionReceiptIsOpen);
            Assert.False(status.TransactionInPayment);
            Assert.True(status.ElectronicJournalIsFull);
        }

        [Fact]
        public void Payment_reply_gives_card_records_when_finished_and_the_description_on_status_2()
        {
            // A finished payment carries one '|'-separated record per card after the count field.
            // Its fields fill the index, amount, tip and description of the detail.
            var finished = "00/00/06/0/0/1|PAY|00|7|12.50|VISA|****1234|TID7|12|345|A1B2|RRN9|13122026 10:00|SALE|BANK1|OK|0.50|Approved"
                .toEftPosPaymentResult();
            Assert.Equal(LastPaymentStatus.PaymentFinished, finished.PaymentStatus);
            Assert.Equal(0m, finished.BalanceToPay);
            var detail = Assert.Single(finished.EftPosPaymentDetails);
            Assert.Equal(7, detail.EftPosIndex);
            Assert.Equal(12.50m, detail.Amount);
            Assert.Equal(0.50m, detail.TipAmount);
            Assert.Equal("Approved", detail.ErrorDescription);

            // Here the last field is a description instead of card records, and the all-digit
            // balance is read as it stands.
            var failed = "00/00/0E/1250/2/No EFTPOS with this id".toEftPosPaymentResult();
            Assert.Equal(LastPaymentStatus.ErrorBeforeSendtoEftPos, failed.PaymentStatus);
            Assert.Equal(1250m, failed.BalanceToPay);
            Assert.Equal("No EFTPOS with this id", failed.ErrorDescription);
            Assert.Empty(failed.EftPosPaymentDetails);

            // A balance with a decimal point is not digits only and stays 0.
            Assert.Equal(0m, "00/00/0E/12.50/0".toEftPosPaymentResult().BalanceToPay);
        }

        [Fact]
        public void Transfer_reply_pairs_old_and_new_order_numbers()
        {
            // After the count come the old and the new numbers as '|'-separated pairs, matched by
            // position; GetNewNumers looks a pair up by its first part.
            var result = "00/00/02/1/12-3|15-7/13-3|16-7".toTransferTableResult();

            Assert.Equal(2, result.NumbersContainer.Count);
            Assert.Equal(7, result.GetNewNumers("13").TableIndex);
            Assert.Equal("16", result.GetNewNumers("13").OrderNumber);
            // Any reply code other than 00 leaves NumbersContainer null, not empty.
            Assert.Null("0A/00/02/1/12-3|15-7".toTransferTableResult().NumbersContainer);
        }

        [Fact]
        public void Parameters_reply_reads_flags_by_position_and_the_optional_last_fields()
        {
            // The fourth field is a flag string read character by character. The reply ends before
            // PrintCloseTableInvoice, so it stays null.
            var reply = "00/00/02/10000000101/1/CASH 1/9999.99/999/99999.99/999999.99/3/1/123456789/0/5/0/0/9600/9600/40/30/1/CLERK 1/0/0/2/1";
            // el-GR uses a comma for decimals, so reading MaxUnitPrice as 9999.99 shows amounts
            // are parsed with a point.
            CultureInfo.CurrentCulture = new CultureInfo("el-GR");
            var parameters = reply.ToSetParameter();

            Assert.True(parameters.PrintDepartmentsOnXReport);
            Assert.False(parameters.PrintDepartmentsOnZReport);
            Assert.True(parameters.EnableCutter);
            Assert.False(parameters.EnableFullCut);
            Assert.True(parameters.GetDMAmountPerVatCategory);
            Assert.Equal("CASH 1", parameters.EcrDescription);
            Assert.Equal(9999.99m, parameters.MaxUnitPrice);
            Assert.Equal("123456789", parameters.OwnerTin);
            Assert.Equal(FeeCategory.Restaurant, parameters.FeeCategory);
            Assert.True(parameters.CancelOpenTokensAndProceedZ);
            Assert.Null(parameters.PrintCloseTableInvoice);
        }

        [Fact]
        public void Command_builders_write_the_fields_the_device_reads()
        {
            CultureInfo.CurrentCulture = new CultureInfo("el-GR");
            var finalClose = new TableOperations { CommandType = TableOperationType.FinalClose, TableIndex = 4 };
            // Fields the operation does not use are left empty, so the field count stays fixed.
            Assert.Equal("&/3/4//0/1//2/////////0///", finalClose.ToString());
            var report = new TableOperations { CommandType = TableOperationType.ReportOpenTables, TableIndex = 1, ReportEndTableIndex = 10 };
            // A report over a range of tables has as many '/' separators as a final close.
            Assert.Equal(finalClose.ToString().Count(c => c == '/'), report.ToString().Count(c => c == '/'));

            var program = new EftPosSet { CommandType = EftPosCommandType.ProgramEftPos, EftPosId = 1, ProtocalVariant = ProtocalVariant.Variant1 };
            // With no EftPosType set, the builder throws InvalidCastException instead of writing a
            // command.
            Assert.Throws<InvalidCastException>(() => program.ToString());

            var item = new SaleItem { OperationCode = "S", Description = "Cola", Quantity = 1234.5f, UnitPrice = 1234.5m, DepartmentCode = 3, VatRate = 13.5m, SalesType = SalesType.Merchandise, GeneralFeeCategory = FeeCategory.Restaurant };
            // Quantity gets three decimals and price two, both with a point under el-GR; sales
            // type and fee category are written as numbers.
            Assert.Equal("3/S//Cola///1234.500/1234.50/3/13.5//1/2///", item.ToString());

            var payment = new Payment { Type = PaymentType.Cash, Description = "ΜΕΤΡΗΤΑ", Amount = 1234.5m };
            Assert.Equal("5/1/ΜΕΤΡΗΤΑ//1234.50////", payment.ToString());

            // A '/' in a description turns into '-', because '/' separates the fields.
            Assert.Equal("6/0/12.5/Float-Till//", new CashInOut { Type = CashInOutType.CashIn, Amount = 12.5m, Description = "Float/Till" }.ToString());
            Assert.Equal("b/6.5/13/24/17/", new SetVatRate { VatA = 6.5f, VatB = 13, VatC = 24, VatD = 17 }.ToString());
            // Setting PrintDepartmentsOnXReport and PrintCategoriesOnZReport gives the flag field
            // 101, followed by the max unit price.
            Assert.StartsWith("S/101///500.5/", new SetParameters { PrintDepartmentsOnXReport = true, PrintCategoriesOnZReport = true, MaxUnitPrice = 500.5m }.ToString());
        }
    }
}
