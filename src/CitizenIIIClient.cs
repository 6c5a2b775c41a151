/*
 * Wraps one CitizenIIIProtocal connection and turns each device operation into a short
 * slash-separated command string. Each method sends its command with SendPacket and then reads the
 * reply from the protocol's CitizenIIIResponse property. Most methods return that text unchanged;
 * some parse it with extension methods or split its fields themselves. Several operations chain
 * further calls: closing a transaction, closing the day and the final closure of a table all drain
 * pending report files through ReadFlashMemoryQ, and a cash in/out closes the open receipt. Every
 * method reads the shared CitizenIIIResponse right after its own send, so each returned reply
 * depends on calls on one instance running one after another.
 */
using GreekEcrs.CitizenIII.Extensions;
using GreekEcrs.CitizenIII.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GreeceElbox;
using GreekEcrs.CitizenIII.Exceptions;
using PublicLib;

namespace GreekEcrs.CitizenIII
{
    public class CitizenIIIClient
    {

        /// <summary>
        /// Stores both settings and builds the protocol from them; this is the only constructor
        /// that fills Setting and ElboxSetting.
        /// </summary>
        public CitizenIIIClient(setting setting, Setting elboxSetting)
        {
            Setting = setting;
            ElboxSetting = elboxSetting ;

            Protocal = new CitizenIIIProtocal(setting, elboxSetting);
        }

        /// <summary>
        /// Builds the protocol from the IP and port 9101 alone; Setting and ElboxSetting stay null
        /// for a client built this way.
        /// </summary>
        public CitizenIIIClient(string IP)
        {
            Protocal = new CitizenIIIProtocal(IP, 9101);
        }
        /// <summary>
        /// The one connection used by every command; each method reads its reply from
        /// CitizenIIIResponse right after its SendPacket call returns.
        /// </summary>
        public CitizenIIIProtocal Protocal { get; }
        public setting Setting { get; }
        public Setting ElboxSetting { get;}

        /// <summary>
        /// The class declares no IDisposable, so a using statement does not apply to it and callers
        /// call this directly to release the protocol.
        /// </summary>
        public void Dispose()
        {
            Protocal.Dispose();
            
        }

        public string ReadHeader()
        {
            string message = "h";
            // This catch only rethrows with a bare throw, which keeps the original stack trace.
            // The same pattern recurs in most methods below and adds no handling of its own.
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends "a" and splits the reply on '/'.
        /// </summary>
        public string ReadDeviceID()
        {
            string message = "a";
            try
            {
                Protocal.SendPacket(message);
                string resp = Protocal.CitizenIIIResponse;
                string[] result = resp.Split('/');
                // Split always returns at least one element, so result[0] exists even for an empty
                // reply. With status "00" and at least four fields, field 3 is returned:
                // "00/x/y/ID1" gives "ID1". Any other reply, including an error status, is
                // returned whole.
                if (result[0].Equals("00") && result.Length >= 4)
                {
                    return result[3];
                }
                return resp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadTime()
        {
            string message = "t";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes the raw reply to the console, then parses it with toDeviceStatus; a reply that
        /// does not parse surfaces as whatever exception that extension throws.
        /// </summary>
        public DeviceStatus ReadDeviceStatus()
        {
            string message = "?";
            try
            {
                Protocal.SendPacket(message);
                Console.WriteLine(Protocal.CitizenIIIResponse);

                return Protocal.CitizenIIIResponse.toDeviceStatus();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadVersion()
        {
            string message = "v";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends at most two display lines, each cut to 16 characters. Parts after the second are
        /// ignored. The text is split on Environment.NewLine, so on a system where that is "\r\n",
        /// lines separated by "\n" alone count as one part.
        /// </summary>
        public string Displaymessage(string Message)
        {
            var messageParts = Message.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            string message = string.Empty;
            // Split never returns an empty array, so this branch always runs; an empty Message
            // still sends "7/1/" with nothing after it.
            if(messageParts.Length > 0)
            {
                // A 20-character first line "ABCDEFGHIJKLMNOPQRST" is sent as
                // "7/1/ABCDEFGHIJKLMNOP".
                message = $"7/1/{messageParts[0].Substring(0, Math.Min(messageParts[0].Length, 16))}";
                try
                {
                    Protocal.SendPacket(message);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            if (messageParts.Length > 1)
            {
                message = $"7/2/{messageParts[1].Substring(0, Math.Min(messageParts[1].Length, 16))}";
                try
                {
                    Protocal.SendPacket(message);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // This is the reply to the last packet sent, which is the second line's reply when
            // there are two lines.
            return Protocal.CitizenIIIResponse;
        }

        public string ReadDailyTotals()
        {
            string message = "0";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadVatRates()
        {
            string message = "e";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Sends "#" and parses the reply with ToLastZnumber.
        /// </summary>
        public LastZnumber ReadLastZNumber()
        {
            string message = "#";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse.ToLastZnumber();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadLastZNumberAndDateTime()
        {
            string message = "*";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the storage's free space and formats it as gigabytes.
        /// </summary>
        public string ReadFreeSpaceOnStorage()
        {
            string message = ")";
            try
            {
                Protocal.SendPacket(message);
                string resp = Protocal.CitizenIIIResponse;
                string[] result = resp.Split('/');
                // Field 3 is treated as a count of 512-byte blocks and divided by 1048576 and then
                // 1024. For example, 4194304 blocks × 512 = 2147483648 bytes; / 1048576 = 2048; /
                // 1024 = 2, giving "2GB". Math.Round on a decimal rounds halves to even by
                // default, and decimal.Parse uses the current culture, throwing FormatException on
                // a non-numeric field.
                if (result[0].Equals("00") && result.Length >= 4)
                {
                    var mbytes = Math.Round((decimal.Parse(result[3]) * 512) / 1048576 / 1024, 2);
                    return $"{mbytes}GB";
                }
                // Returned for any reply whose status is not "00" or that has fewer than four
                // fields.
                return "Unkown";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadFoot()
        {
            string message = "{";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends "s", writes the raw reply to the console and parses it with ToSetParameter.
        /// </summary>
        public SetParameters ReadParameters()
        {
            string message = "s";
            try
            {
                Protocal.SendPacket(message);
                var response = Protocal.CitizenIIIResponse;
                Console.WriteLine(response);

                return response.ToSetParameter();
            }
            catch (AbnormalCheckSumException e)
            {
                try
                {
                    return e.Message.ToSetParameter();

                }
                catch (Exception)
                {

                    throw;
                };
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the cash in/out command and then closes the open receipt. The returned string is
        /// the cash in/out reply, not the close reply.
        /// </summary>
        public string CashInOut(CashInOut cashInOut)
        {
            string message = cashInOut.ToString();
            try
            {
                Protocal.SendPacket(message);
                string resp = Protocal.CitizenIIIResponse;

                CloseCancelTransaction closeCancelTransaction = new CloseCancelTransaction()
                { Type = CloseCancelTransactionType.CloseOpenReceipt};

                // When the close reply starts with "00", this also drains report files to the
                // default folder through ReadFlashMemoryQ. An exception from the close or the
                // drain reaches the caller even though the cash command already succeeded.
                CloseOrCancelTransaction(closeCancelTransaction);

                return resp;
            }
            catch (Exception)
            {
                throw;
            }
           
        }

        public string OpenDrawerCutPaper(OpenDrawerOptions options = OpenDrawerOptions.OpenDrawer)
        {
            // The option's numeric enum value becomes the second field, so "p/" plus that number
            // is sent.
            string message = string.Format("p/{0}", (int)options);
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Prints each line as its own "P/&lt;line&gt;/1" packet, writing each reply to the
        /// console. The text is split on Environment.NewLine and each line is inserted unchanged.
        /// </summary>
        public string PrintText(string text)
        {
            var lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                string message = "P/" + line + "/1";
                
                try
                {
                    Protocal.SendPacket(message, true);
                }
                catch (Exception)
                {
                    throw;
                }
                Console.WriteLine(Protocal.CitizenIIIResponse);
            }
            // Runs only after every line has been sent; the string returned below is therefore the
            // paper-cut reply, not a print reply.
            FeedLine(3);
            OpenDrawerCutPaper(OpenDrawerOptions.PaperCut);
            return Protocal.CitizenIIIResponse;
        }

        public string FeedLine(int LineCount)
        {
            // For example, 3 gives "F/3".
            string message = string.Format("F/{0}", LineCount);
            try
            {
                Protocal.SendPacket(message, true);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Drains pending report files from device memory to disk by polling "Q/1" until the device
        /// reports status "3". The fourth field of each reply is the status. "0" names a new file,
        /// "1" carries one line of it, and "2" marks one file as complete. A busy device is polled
        /// again; any other exception is logged and thrown. This returns after status "3".
        /// </summary>
        public string ReadFlashMemoryQ(string Path = "")
        {
            // An empty or null Path falls back to C:\CITIZENIII.
            if (string.IsNullOrEmpty(Path)) Path = @"C:\CITIZENIII";
            // Kept across loop iterations: a status "0" reply sets it and each following status
            // "1" reply appends to it. A "1" that arrives before any "0" finds it empty, and the
            // StreamWriter constructor then throws ArgumentException, which the general catch
            // below writes out and rethrows.
            var reportFilePath = string.Empty;
            while (true)
            {
                try
                {
                    string message = "Q/1";
                    Protocal.SendPacket(message, false);
                    string result = Protocal.CitizenIIIResponse;
                    Console.WriteLine(result);
                    string[] responseParts = result.Split('/');
                    // A reply with fewer than four fields throws IndexOutOfRangeException here. A
                    // status outside "0" to "3" matches no branch and the loop simply polls again.
                    if (responseParts[3] == "0")
                    {
                        // A "0" reply with fewer than six fields changes nothing, so later lines
                        // go on appending to the previous file.
                        if (responseParts.Length >= 6)
                        {
                            reportFilePath = responseParts[5];
                            // The folder is Path, then the first 11 characters of the file name,
                            // then field 4. For example, Path C:\CITIZENIII, field 4 "B" and file
                            // "ABCDEFGHIJKLMN.txt" give
                            // C:\CITIZENIII\ABCDEFGHIJK\B\ABCDEFGHIJKLMN.txt. A file name shorter
                            // than 11 characters makes Substring throw.
                            DirectoryInfo directoryInfo = new DirectoryInfo(System.IO.Path.Combine(Path, reportFilePath.Substring(0, 11), responseParts[4]));
                            if (!directoryInfo.Exists)
                            {
                                directoryInfo.Create();
                            }
                            reportFilePath = System.IO.Path.Combine(directoryInfo.FullName, reportFilePath);
                            // The file is removed before its lines arrive because every "1" reply
                            // opens it in append mode; otherwise a second transfer of the same
                            // name would add to the old content.
                            if (File.Exists(reportFilePath))
                            {
                                File.Delete(reportFilePath);
                            }

                        }
                    }
                    else if (responseParts[3] == "1")
                    {
                        string pkt = responseParts[4];

                        // The file is opened and closed once per line, and WriteLine ends each
                        // line with Environment.NewLine.
                        using (StreamWriter w = new StreamWriter(reportFilePath, true))
                        {
                            w.WriteLine(pkt);
                        }

                    }
                    else if (responseParts[3] == "2")
                    {
                        Console.WriteLine("File transfer completed");
                        // The continue only restarts the loop, which is what falling through would
                        // also do.
                        continue;
                    }
                    else if (responseParts[3] == "3")
                    {
                        break;
                    }
                }
                catch (DeviceIsBusyException)
                {
                    Console.WriteLine("Device is busy ,retrying...");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }
            return "OK";
        }

        /// <summary>
        /// Drains pending files, sends "A", and on success drains again before returning "OK". A
        /// reply that does not start with "00" is returned as it is.
        /// </summary>
        public string DayClose(string Path = "")
        {
            if (string.IsNullOrEmpty(Path)) Path = @"C:\CITIZENIII";

            while (true)
            {
                try
                {
                    // Drains before the "A" command. This drain also runs again on every retry of
                    // the outer loop.
                    ReadFlashMemoryQ(Path);
                    string message = "A";
                    Protocal.SendPacket(message);
                    var resp = Protocal.CitizenIIIResponse;

                    // The five-second pause always happens after the reply, on success and on
                    // failure alike.
                    Thread.Sleep(5000);

                    if (resp.StartsWith("00"))
                    {
                        Console.WriteLine("Day Close successful");
                        Console.WriteLine(resp);


                        // Retries the second drain every second with no limit until it completes
                        // without an exception.
                        while (true)
                        {
                            try
                            {
                                ReadFlashMemoryQ(Path);
                                break;
                            }
                            catch (Exception ex)
                            {
                                Thread.Sleep(1000);
                                Console.WriteLine(ex.Message);
                            }
                        }

                        return "OK";
                    }
                    else
                    {
                        return resp;
                    }

                }
                catch (Exception ex)
                {
                    // Any exception whose message contains "AA" triggers a short report of tables
                    // 1 to 500, whose reply is discarded, and is then wrapped in
                    // ExistOpenTableException. If the report itself throws, that exception reaches
                    // the caller instead.
                    if (ex.Message.Contains("AA"))
                    {
                        ReportOpenTables(1, 500);
                        throw new ExistOpenTableException(ex.Message, ex);
                    }
                    // Every other exception is written out, and after two seconds the whole
                    // sequence starts again, including a fresh "A". Repeated failures of this kind
                    // keep the method looping indefinitely.
                    Console.WriteLine(ex.Message);
                    Thread.Sleep(2000);
                    continue;
                }
            }
        }

        public string XReport()
        {
            try
            {
                string message = "x/1";
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string CheckDailyFlashDataTransfer()
        {
            try
            {
                string message = "x/2";
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string CopyOfLastZReport()
        {
            try
            {
                string message = "x/9";
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string FiscalReportBydate(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                // Each date is written as two-digit day, month and year, so the command reads
                // "f/<ddMMyy>/<ddMMyy>/1".
                string message = string.Format("f/{0:ddMMyy}/{1:ddMMyy}/1", StartDate, EndDate);
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string FiscalReportByZNumber(int StartZNumber, int EndZNumber)
        {
            try
            {
                // For example, Z numbers 10 and 12 give "z/10/12/1".
                string message = string.Format("z/{0}/{1}/1", StartZNumber, EndZNumber);
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The packet text comes from SaleItem.ToString, and the reply is parsed with
        /// toItemSaleResult.
        /// </summary>
        public ItemSaleResult ItemSale(SaleItem item)
        {
            string message = item.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse.toItemSaleResult();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string DiscountItem(DiscountMarkUp item)
        {
            string message = item.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the raw reply to the console and parses it with toEftPosPaymentResult for every
        /// payment type, including cash.
        /// </summary>
        public PaymentResult Payment(Payment payment)
        {
            string message = payment.ToString();
            try
            {
                Protocal.SendPacket(message);
                Console.WriteLine(Protocal.CitizenIIIResponse);
                return Protocal.CitizenIIIResponse.toEftPosPaymentResult();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string CancelPayment()
        {
            // The command text is fixed; no argument changes what is sent.
            string message = "c/2/Credit Card/Diners-12345678/0";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a reply starting with "00", pending report files are drained to the default
        /// folder. Unlike FinalClosureForTable, this drain is not retried, so its exception reaches
        /// the caller.
        /// </summary>
        public string CloseOrCancelTransaction(CloseCancelTransaction transaction)
        {
            string message = transaction.ToString();
            try
            {
                Protocal.SendPacket(message);

                var resp = Protocal.CitizenIIIResponse;
                if (resp.StartsWith("00"))
                {
                    ReadFlashMemoryQ("");
                }
                return resp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadTransactionTotals()
        {
            string message = "9";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SubtotalInReceipt()
        {
            string message = "o";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string StartReadReceiptFromFlashMemory()
        {
            string message = "G";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the selected receipt by repeating "N", whose reply is "00/more/line". The line
        /// (index 2) is appended, including the last one. The loop stops when the more-lines flag
        /// (index 1) is "0", and every reply needs at least three fields.
        /// </summary>
        public string ReadReceiptFromFlashMemory()
        {
            // Each reply is split on '/'; field 1 is the more-lines flag and field 2 the text of
            // the line.
            string message = "N";
            StringBuilder stringBuilder = new StringBuilder();
            do
            {
                try
                {
                    Protocal.SendPacket(message);
                }
                catch (Exception)
                {
                    throw;
                }

                string[] responseParts = Protocal.CitizenIIIResponse.Split('/');
                // AppendLine adds Environment.NewLine after every line, so a non-empty result
                // always ends with a line break.
                stringBuilder.AppendLine(responseParts[2]);
                if (responseParts[1] == "0")
                {
                    break;
                }

            } while (true);
            return stringBuilder.ToString();

        }

        public string VoidPreviousTransaction()
        {
            string message = "V";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetVatRate(SetVatRate vatRate)
        {
            string message = vatRate.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetParameters(SetParameters parameters)
        {
            string message = parameters.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetFooter(string Footer)
        {
            // Null, empty or whitespace-only text returns "" without sending anything. Past this
            // check at least one non-whitespace character exists, so footerLines[0] below is
            // always present.
            if (string.IsNullOrWhiteSpace(Footer))
            {
                return "";
            }
            List<string> footerLines = new List<string>();
            // Splits on '\r' and '\n' as separate characters and drops empty entries, so "\r\n"
            // yields no empty lines and blank lines vanish.
            var splitedLines = Footer.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if(splitedLines.Length == 1 )
            {
                // A single line, without its line breaks, is cut into 42-character chunks, at most
                // six. For example, 100 characters give lines of 42, 42 and 16, and anything past
                // 252 characters is dropped.
                Footer = splitedLines[0];
                int start = 0;
                for (int i = 0; i < 6; i++)
                {
                    int Length = Math.Min(Footer.Substring(start).Length, 42);
                    footerLines.Add(Footer.Substring(start, Length));
                    start += Length;
                    // Stops once the text is used up; for 84 characters, start reaches 84 after
                    // two chunks, so no empty third chunk is added.
                    if (start >= Footer.Length)
                    {
                        break;
                    }
                }
            }
            else
            {
                // With several lines, each is cut to 42 characters; all are kept in the list, but
                // only the first six are assigned below.
                foreach (var item in splitedLines)
                {
                    footerLines.Add(item.Substring(0, Math.Min(item.Length, 42)));
                }
            }
            Models.Footer footer = new Models.Footer();
            footer.FontStyle1 = Models.FontStyle.Normal;
            footer.Line1 = footerLines[0];
            if (footerLines.Count > 1)
            {
                footer.FontStyle2 = Models.FontStyle.Normal;
                footer.Line2 = footerLines[1];
            }
            if (footerLines.Count > 2)
            {
                footer.FontStyle3 = Models.FontStyle.Normal;
                footer.Line3 = footerLines[2];
            }
            if (footerLines.Count > 3)
            {
                footer.FontStyle4 = Models.FontStyle.Normal;
                footer.Line4 = footerLines[3];
            }
            if (footerLines.Count > 4)
            {
                footer.FontStyle5 = Models.FontStyle.Normal;
                footer.Line5 = footerLines[4];
            }
            if (footerLines.Count > 5)
            {
                footer.FontStyle6 = Models.FontStyle.Normal;
                footer.Line6 = footerLines[5];
            }
                                    
            try
            {
                Protocal.SendPacket(footer.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetCategory(SetCategoryCommand setCategory)
        {
            string message = setCategory.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetDepartments(SetDepartmentsCommand setDepartments)
        {
            string message = setDepartments.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetReceiptNumberToReadFromFlashMemory(bool LegalReceipt, int ReceiptNumber)
        {
            string message = string.Format("W/{0}/{1}", LegalReceipt ? "1" : "0", ReceiptNumber);
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SendPendingZToGSIS(int StartZnumber = 0, int EndZnumber = 0)
        {
            // Zero leaves a number out. The defaults send "8//", (5, 7) sends "8/5/7" and (5, 0)
            // sends "8/5/".
            string message = "8/" + (StartZnumber == 0 ? "" : StartZnumber.ToString()) + "/" + (EndZnumber == 0 ? "" : EndZnumber.ToString());
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SendLastPendingZToGSIS()
        {
            // Differs from the command built in GetAESKeyFromGSIS only in Field6 to Field8, which
            // are 9 here and 8 there; the packet text comes from GSISSetting.ToString.
            GSISSetting cmd = new GSISSetting()
            {
                ActivateGSIS = true,
                Field6 = 9,
                Field7 = 9,
                Field8 = 9
            };
            try
            {
                Protocal.SendPacket(cmd.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Sends ",/0" and parses the reply with toGSISSetting; ReadEthernetSetting and
        /// ReadOwnerTIN use ",/2" and ",/4".
        /// </summary>
        public GSISSetting ReadGSISSetting()
        {
            string message = ",/0";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse.toGSISSetting();
            }
            catch (Exception)
            {
                throw;
            }

        }

        public EthernetSetting ReadEthernetSetting()
        {
            string message = ",/2";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse.toEthernetSetting();
            }
            catch (Exception)
            {
                throw;
            }

        }

        public string SetOwnerTIN(string Tin)
        {
            // Only OwnerTin is set; every other property keeps the default of a new SetParameters,
            // and the packet is whatever its ToString makes of those defaults.
            SetParameters parameters = new SetParameters();
            parameters.OwnerTin = Tin;
            try
            {
                Protocal.SendPacket(parameters.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadOwnerTIN()
        {
            string message = ",/4";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReturnToBaseMenu()
        {
            string message = "%";
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string GetAESKeyFromGSIS()
        {
            GSISSetting cmd = new GSISSetting()
            {
                ActivateGSIS = true,
                Field6 = 8,
                Field7 = 8,
                Field8 = 8
            };
            try
            {
                Protocal.SendPacket(cmd.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetEthernet(EthernetSetting setting)
        {
            string message = setting.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetCustomerDisplayMessage(CustomerDisplaySetting setting)
        {
            string message = setting.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The packet text comes from RestaurantTable.SetString rather than ToString.
        /// </summary>
        public string SetTable(int TableIndex, bool IsActive, string Descrption, string Comments = "")
        {
            RestaurantTable restaurantTable = new RestaurantTable()
            { TableIndex = TableIndex, IsActive = IsActive, Description = Descrption, Comments = Comments };
            string message = restaurantTable.SetString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }

        }

        public RestaurantTable GetTableInfo(int TableIndex)
        {
            RestaurantTable restaurantTable = new RestaurantTable()
            { TableIndex = TableIndex };
            // The query text comes from GetTableInfoString on a RestaurantTable that has only
            // TableIndex set.
            string message = restaurantTable.GetTableInfoString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse.toRestaurantTableInfo();
            }
            catch (AbnormalCheckSumException ex)
            {
                return ex.Message.toRestaurantTableInfo();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string OpenTable(int TableIndex)
        {
            TableOperations tableOperations = new TableOperations()
            { CommandType = TableOperationType.OpenTable, TableIndex = TableIndex };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// On WrongTableStateException the table is opened and the closure is sent once more; a
        /// second WrongTableStateException is thrown to the caller.
        /// </summary>
        public string StartClosureForTable(int TableIndex, bool IsReceipt)
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.StartClosureProcedure,
                TableIndex = TableIndex,
                DocumentType = IsReceipt ? DocumentType.Receipt : DocumentType.Invoice
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                Console.WriteLine(Protocal.CitizenIIIResponse);
                return Protocal.CitizenIIIResponse;

            }
            catch (WrongTableStateException)
            {
                // OpenTable's reply is only written to the console; if OpenTable throws, that
                // exception replaces the original one.
                Console.WriteLine(OpenTable(TableIndex));
                // The retry runs inside the catch block, so any exception it raises goes straight
                // to the caller.
                Protocal.SendPacket(message);
                Console.WriteLine(Protocal.CitizenIIIResponse);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string FinalClosureForTable(int TableIndex, bool IsReceipt, PaymentType paymentType, 
            string PaymentDescription, int EftPosId = 0, decimal Amount = 0)
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.FinalClose,
                TableIndex = TableIndex,
                DocumentType = IsReceipt ? DocumentType.Receipt : DocumentType.Invoice,
                PaymentIndex = paymentType,
                PaymentDescription = PaymentDescription,
                EftPosId = paymentType == PaymentType.Cash ? 0 : EftPosId,
                Amount = Amount
            };
            // Only non-cash payments set EftPosTransactionType to Purchase; for cash it keeps its
            // default.
            if (paymentType != PaymentType.Cash)
            {
                tableOperations.EftPosTransactionType = EftPosTransactionType.Purchase;
            }
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                var resp = Protocal.CitizenIIIResponse;
                // After a reply starting with "00", report files are drained to the default
                // folder, retrying every second with no limit; the close reply is returned
                // afterwards.
                if (resp.StartsWith("00"))
                {
                    while (true)
                    {
                        try
                        {
                            ReadFlashMemoryQ("");
                            break;
                        }
                        catch (Exception ex)
                        {
                            Thread.Sleep(1000);
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
                return resp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The short report is ReportType.Short (0) and the long report ReportType.Analytical (1).
        /// </summary>
        public string ReportOpenTables(int StartTableId, int EndTableId, bool ShortReportType = true)
        {
            // DayClose calls this with tables 1 to 500 and the short report type when the device
            // reports open tables.
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.ReportOpenTables,
                TableIndex = StartTableId,
                ReportEndTableIndex = EndTableId,
                ReportType = ShortReportType ? ReportType.Short : ReportType.Analytical
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string CloseAllOpenTableWithCash()
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.CloseAllOpenTablesWithCash
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string UnSelectOpenTable()
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.UnselectOpenTable
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the raw reply to the console and parses it with toOpenTableStatus.
        /// </summary>
        public OpenTableStatus ReadOpenTableStatus(int TableIndex)
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.ReadOpenTableStatusOrderNumberAndTotal,
                TableIndex = TableIndex
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                Console.WriteLine(Protocal.CitizenIIIResponse);
                return Protocal.CitizenIIIResponse.toOpenTableStatus();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A whole transfer is TransferType.FullTransfer (0) and a partial one PartialTransfer (1).
        /// </summary>
        public TransferTableResult StartTransferTable(int SourceTableIndex, int DestinationTableIndex, bool IsWholeTransfer)
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.StartTransferTransactions,
                TableIndex = SourceTableIndex,
                DestinationTableIndex = DestinationTableIndex,
                TransferType = IsWholeTransfer ? TransferType.FullTransfer : TransferType.PartialTransfer
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                Console.WriteLine(Protocal.CitizenIIIResponse);
                // The raw reply is written to the console first and then parsed with
                // toTransferTableResult.
                return Protocal.CitizenIIIResponse.toTransferTableResult();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ReturnType is Item (0) for an item return, Table (2) for a table return and Order (1)
        /// otherwise. IsItemReturn wins when both flags are true.
        /// </summary>
        public string StartReturnTransaction(int TableIndex, int OrderNumberForReturning, bool IsItemReturn, bool isTableReturn, int IdOfLinesTobeReturned)
        {
            TableOperations tableOperations = new TableOperations()
            {
                CommandType = TableOperationType.StartAReturnTransaction,
                TableIndex = TableIndex,
                OrderNumberForReturning = OrderNumberForReturning,
                ReturnType = IsItemReturn ? ReturnType.Item : isTableReturn ? ReturnType.Table : ReturnType.Order,
                IdOfLinesTobeReturned = IdOfLinesTobeReturned
            };
            string message = tableOperations.ToString();
            try
            {
                Protocal.SendPacket(message);
                var result = Protocal.CitizenIIIResponse;
                // Follow-up steps run only after a reply starting with "00"; an order return sends
                // nothing more. The returned string is always this first reply, while exceptions
                // from the follow-up steps still reach the caller.
                if (result.StartsWith("00"))
                {
                    if (IsItemReturn)
                    {
                        // An item return is settled with a zero cash payment described as "Item
                        // Return". The receipt is closed only when the payment reports
                        // PaymentFinished with zero balance; otherwise it stays open.
                        Payment payment = new Payment()
                        {
                            Amount = 0,
                            Description = "Item Return",
                            Type = PaymentType.Cash
                        };
                        var paymentResult = Payment(payment);
                        if(paymentResult.PaymentStatus == LastPaymentStatus.PaymentFinished && paymentResult.BalanceToPay == 0)
                        {
                            CloseOrCancelTransaction(new CloseCancelTransaction()
                            {
                                Type = CloseCancelTransactionType.CloseOpenReceipt
                            });
                        }
                    }
                    else if (isTableReturn)
                    {
                        // A table return starts a receipt closure and finishes it in cash with an
                        // empty description, EftPosId 0 and Amount 0. Their replies are discarded.
                        StartClosureForTable(TableIndex, true);
                        FinalClosureForTable(TableIndex, true, PaymentType.Cash,"");
                    }
                }
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ReadEftPosResult ReadEftPosSetting(int PosId)
        {
            EftPosSet eftPosSet = new EftPosSet()
            {
                CommandType = EftPosCommandType.ReadEftPosSetting,
                EftPosId = PosId
            };
            string message = eftPosSet.ToString();
            try
            {
                Protocal.SendPacket(message);
                // The reply is parsed with toReadEftPosResult.
                return Protocal.CitizenIIIResponse.toReadEftPosResult();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetEftPos(EftPosSet eftPosSet)
        {
            // Any CommandType other than ProgramEftPos is rejected before anything is sent.
            if (eftPosSet.CommandType != EftPosCommandType.ProgramEftPos)
            {
                throw new ArgumentException("CommandType must be ProgramEftPos");
            }
            try
            {
                Protocal.SendPacket(eftPosSet.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string CheckEftPosConnection(int PosId)
        {
            EftPosSet eftPosSet = new EftPosSet()
            {
                CommandType = EftPosCommandType.CheckEftPosConnection,
                EftPosId = PosId
            };
            string message = eftPosSet.ToString();
            try
            {
                Protocal.SendPacket(message);
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string DelEftPosConnection(int PosId)
        {
            EftPosSet eftPosSet = new EftPosSet()
            {
                CommandType = EftPosCommandType.DeleteEftPos,
                EftPosId = PosId
            };

            try
            {
                Protocal.SendPacket(eftPosSet.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// UnlockTransaction is nullable and passed on unchanged; how null is written into the
        /// packet is decided by EftPosSet.ToString.
        /// </summary>
        public string LockUnlockCancelEftPosTransaction(int PosId, bool? UnlockTransaction)
        {
            EftPosSet eftPosSet = new EftPosSet()
            {
                CommandType = EftPosCommandType.LockUnlockCancelEftPosTransaction,
                EftPosId = PosId,
                UnlockTransaction = UnlockTransaction
            };
            try
            {
                Protocal.SendPacket(eftPosSet.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ResendAllEftPosTransaction(int PosId)
        {
            EftPosSet eftPosSet = new EftPosSet()
            {
                CommandType = EftPosCommandType.ResendAll,
                EftPosId = PosId
            };
            try
            {
                Protocal.SendPacket(eftPosSet.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SetEftPosForPol1155(int PosId, bool OnlyCreateSessionKey, bool PrintInfoInInternalPrinter, string PosTid, UsageType UsageType)
        {
            // Every argument is copied into the EftPosSet, and its ToString builds the packet.
            EftPosSet eftPosSet = new EftPosSet()
            {
                CommandType = EftPosCommandType.SetEftPosForPol1155,
                EftPosId = PosId,
                OnlyCreateSessionKey = OnlyCreateSessionKey,
                PrintInfoInInternalPrinter = PrintInfoInInternalPrinter,
                PosTid = PosTid,
                UsageType = UsageType
            };
            try
            {
                Protocal.SendPacket(eftPosSet.ToString());
                return Protocal.CitizenIIIResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
