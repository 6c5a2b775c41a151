// A plain stand-in for the Citizen III fiscal cash register, a device that is not rebuilt here.
// It speaks the register's TCP protocol as CitizenIIIProtocal writes and reads it and keeps the
// register's state in memory, so that GreekEcrs and its console program can run on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CitizenIIIDevice
{
    public class CitizenIIIDevice : IDisposable
    {
        public const string DeviceId = "CIT00000001";

        private const long StorageBlocks = 3906250;

        private readonly object sync = new object();
        private readonly TcpListener listener;
        private readonly List<Socket> connections = new List<Socket>();

        // The register's state.
        private int lastZ;
        private int lastReceipt;
        private int orderCounter;
        private bool dayOpen;
        private bool drawerOpen;
        private long usedBytes;
        private Document current;
        private int? selectedTable;
        private readonly Dictionary<int, Table> openTables = new Dictionary<int, Table>();
        private readonly Dictionary<int, string[]> tableDefinitions = new Dictionary<int, string[]>();
        private readonly Dictionary<int, string[]> eftPos = new Dictionary<int, string[]>();
        private readonly Dictionary<int, List<string>> journal = new Dictionary<int, List<string>>();
        private readonly List<ZReport> zReports = new List<ZReport>();
        private readonly Queue<JournalFile> pendingFiles = new Queue<JournalFile>();
        private JournalFile sending;
        private int sendingLine;
        private int? receiptToRead;
        private List<string> readingLines;
        private int readingLine;
        private int dailyReceipts;
        private decimal dailySales;
        private decimal dailyReturns;
        private decimal dailyCashIn;
        private decimal dailyCashOut;
        private readonly List<int> zNotSentToGsis = new List<int>();
        private string[] vatRates = { "6", "13", "24", "36", "0" };
        private string[] footer = new string[12];

        // "S" fields 1 to 27, as SetParameters writes them.
        private readonly string[] parameters =
        {
            "00000000100", "1", "CASH 1", "9999", "999", "99999", "999999", "1", "0", "000000000", "0", "5", "0", "0",
            "9600", "9600", "40", "30", "1", "CLERK 1", "0", "0", "0", "0", "0", "0", "0"
        };

        // "]" fields 1 to 9, and whether the new functionality is on.
        private readonly string[] gsis = { "0", "", "0", "", "", "", "", "", "0" };
        private const string GsisNewFunctionality = "1";

        // "_" fields 1 to 10, as EthernetSetting writes them.
        private readonly string[] ethernet = { "0", "9101", "127.0.0.1", "", "127.0.0.1", "", "", "255.0.0.0", "0", "1" };

        /// <summary>
        /// The register's state (counters, receipts, journal and Z reports) lives only in this
        /// object's memory, so each run starts again from lastZNumber with no earlier receipts. A
        /// fiscal register keeps its Z reports in fiscal memory that survives power-off.
        /// </summary>
        public CitizenIIIDevice(int port = 9101, int? openTable = null, int lastZNumber = 0)
        {
            lastZ = lastZNumber;
            if (openTable.HasValue)
            {
                var table = OpenTable(openTable.Value);
                var order = new Order { Number = ++orderCounter };
                order.Lines.Add(new Line { Id = table.NextLineId++, Description = "ITEM", Quantity = 1, Price = 5m, Amount = 5m });
                table.Orders.Add(order);
            }
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            Console.WriteLine($"Citizen III stand-in listening on 127.0.0.1:{Port}");
        }

        public void Dispose()
        {
            listener.Stop();
            lock (connections)
            {
                foreach (var socket in connections)
                {
                    socket.Close();
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                lock (connections)
                {
                    connections.Add(socket);
                }
                new Thread(() => Serve(socket)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Socket socket)
        {
            var buffer = new byte[8192];
            try
            {
                while (true)
                {
                    int count = socket.Receive(buffer);
                    if (count == 0)
                    {
                        break;
                    }
                    var request = new List<byte>(buffer.Take(count));
                    while (socket.Available > 0)
                    {
                        count = socket.Receive(buffer);
                        request.AddRange(buffer.Take(count));
                    }
                    socket.Send(Encoding.UTF8.GetBytes(Answer(request.ToArray())));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                socket.Close();
            }
        }

        /// <summary>
        /// Checks the request's checksum, runs its command and frames the reply with its own.
        /// </summary>
        public string Answer(byte[] request)
        {
            int slash = Array.LastIndexOf(request, (byte)'/');
            string command = Encoding.UTF8.GetString(request, 0, Math.Max(slash, 0));
            string checksum = slash < 0 ? "" : Encoding.UTF8.GetString(request, slash + 1, request.Length - slash - 1);
            string body;
            lock (sync)
            {
                if (slash < 0 || checksum != Checksum(request.Take(slash).ToArray()).ToString("D2"))
                {
                    body = "06";
                }
                else
                {
                    try
                    {
                        body = Execute(command);
                    }
                    catch (IndexOutOfRangeException)
                    {
                        body = "01";
                    }
                    catch (Exception)
                    {
                        body = "05";
                    }
                }
            }
            string reply = body + "/";
            reply += Checksum(Encoding.UTF8.GetBytes(reply)).ToString("D2");
            Console.WriteLine($"<- {Encoding.UTF8.GetString(request)}");
            Console.WriteLine($"-> {reply}");
            return reply;
        }

        public static byte Checksum(byte[] bytes)
        {
            byte sum = 0;
            foreach (var b in bytes)
            {
                sum += b;
            }
            return (byte)(sum % 100);
        }

        private string Ok(params object[] fields)
        {
            int status = (drawerOpen ? 1 : 0) | (dayOpen ? 2 : 0) | (current != null ? 4 : 0)
                | (current != null && current.InPayment ? 8 : 0)
                | (current != null && current.Kind == DocumentKind.CashIn ? 16 : 0)
                | (current != null && current.Kind == DocumentKind.CashOut ? 32 : 0);
            var reply = new StringBuilder("00/00/").Append(status.ToString("X2"));
            foreach (var field in fields)
            {
                reply.Append('/').Append(field is decimal amount ? Money(amount) : field);
            }
            return reply.ToString();
        }

        private string Execute(string command)
        {
            string[] f = command.Split('/');
            switch (f[0])
            {
                case "?":
                    return Ok();
                case "%":
                case "7":
                case "P":
                case "F":
                case ".":
                case "K":
                case "d":
                    return Print(f);
                case "p":
                    drawerOpen |= f[1] == "1";
                    return Print(f);
                case "a":
                    return Ok(DeviceId);
                case "h":
                    return Ok("GREEKECRS STAND-IN", "127.0.0.1");
                case "t":
                    // The date and time come from the host's clock at each call. A fiscal register
                    // answers from its own clock instead.
                    return Ok(DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture), DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                case "v":
                    return Ok("CITIZEN III STAND-IN", "1.0");
                case "0":
                    return Ok(dailyReceipts, dailySales, dailyReturns, dailyCashIn, dailyCashOut);
                case "9":
                    return current == null ? Ok(0, 0m, 0m, 0m) : Ok(current.Lines.Count, current.Total, current.Paid, current.Balance);
                case "e":
                    return Ok(vatRates);
                case "b":
                    vatRates = f.Skip(1).ToArray();
                    return Ok();
                case "#":
                    return Ok(lastZ, lastReceipt);
                case "*":
                    return Ok(lastZ, lastReceipt, DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture), DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture));
                case ")":
                    return Ok(StorageBlocks - (usedBytes + 511) / 512);
                case "{":
                    return Ok(footer.Select(l => l ?? "").ToArray());
                case "Y":
                    footer = f.Skip(1).ToArray();
                    return Ok();
                case "s":
                    return Ok(parameters.Take(24).Concat(parameters.Skip(25)).ToArray());
                case "S":
                    SetParameters(f);
                    return Ok();
                case ",":
                    return ReadSetting(f[1]);
                case "]":
                    return SetGsis(f);
                case "8":
                    return SendZToGsis(f[1] == "" ? 0 : int.Parse(f[1]), f[2] == "" ? int.MaxValue : int.Parse(f[2]));
                case "_":
                    Keep(ethernet, f.Skip(1).ToArray());
                    return Ok();
                case "3":
                    return Sale(f);
                case "4":
                    return Discount(f);
                case "o":
                    return current == null ? "40" : Ok(current.Total);
                case "V":
                    return VoidLast();
                case "5":
                    return Payment(f);
                case "c":
                    return CancelPayment();
                case "6":
                    return CashInOut(f);
                case "O":
                    return CloseOrCancel(f[1]);
                case "Q":
                    return NextFilePart();
                case "A":
                    return DayClose();
                case "x":
                    return Report(f[1]);
                case "f":
                    return PrintZReports(zReports.Where(z => z.Date >= ParseDate(f[1]) && z.Date <= ParseDate(f[2])));
                case "z":
                    return PrintZReports(zReports.Where(z => z.Number >= int.Parse(f[1]) && z.Number <= int.Parse(f[2])));
                case "W":
                    if (!journal.ContainsKey(int.Parse(f[2])))
                    {
                        return "33";
                    }
                    receiptToRead = int.Parse(f[2]);
                    return Ok();
                case "G":
                    if (receiptToRead == null)
                    {
                        return "35";
                    }
                    readingLines = journal[receiptToRead.Value];
                    readingLine = 0;
                    return Ok();
                case "N":
                    return NextReceiptLine();
                case "\"":
                    return TableDefinition(f);
                case "&":
                    return TableOperation(f);
                case "E":
                    return EftPosCommand(f);
            }
            return "B4";
        }

        private string Print(string[] f)
        {
            Console.WriteLine($"   [print {f[0]}] {string.Join(" ", f.Skip(1))}");
            return Ok();
        }

        #region Settings

        /// <summary>
        /// Copies each field that is not empty; an empty field keeps the value it had.
        /// </summary>
        private static void Keep(string[] values, string[] fields)
        {
            for (int i = 0; i < values.Length && i < fields.Length; i++)
            {
                if (fields[i] != "")
                {
                    values[i] = fields[i];
                }
            }
        }

        private void SetParameters(string[] f)
        {
            // The flags are positional from the first; a shorter run keeps the flags after it.
            string flags = parameters[0];
            Keep(parameters, f.Skip(1).ToArray());
            if (f[1].Length < flags.Length)
            {
                parameters[0] = f[1] + flags.Substring(f[1].Length);
            }
        }

        private string ReadSetting(string which)
        {
            switch (which)
            {
                case "0":
                    return Ok(gsis[0], gsis[1], gsis[2], gsis[3], GsisNewFunctionality, gsis[7], gsis[8]);
                case "2":
                    return Ok(ethernet[0], ethernet[2], ethernet[3], ethernet[1], ethernet[4], ethernet[5], ethernet[6], ethernet[7], ethernet[8], ethernet[9]);
                case "4":
                    return Ok(parameters[9]);
            }
            return "B4";
        }

        private string SetGsis(string[] f)
        {
            if (f[5] == "8" && f[6] == "8" && f[7] == "8")
            {
                gsis[3] = Guid.NewGuid().ToString("N").ToUpperInvariant();
                return Ok(gsis[3]);
            }
            if (f[5] == "9" && f[6] == "9" && f[7] == "9")
            {
                return SendZToGsis(0, int.MaxValue);
            }
            Keep(gsis, f.Skip(1).ToArray());
            return Ok();
        }

        private string SendZToGsis(int from, int to)
        {
            var sent = zNotSentToGsis.Where(z => z >= from && z <= to).ToList();
            zNotSentToGsis.RemoveAll(sent.Contains);
            Console.WriteLine($"   [GSIS] sent Z {string.Join(", ", sent)}");
            return Ok(sent.Count);
        }

        #endregion

        #region Receipts

        private void OpenDocument(DocumentKind kind)
        {
            current = new Document { Kind = kind };
            dayOpen = true;
            drawerOpen = false;
        }

        private string Sale(string[] f)
        {
            if (current != null && current.InPayment)
            {
                return "45";
            }
            if (current != null && current.Kind != DocumentKind.Sale && current.Kind != DocumentKind.Order)
            {
                return "41";
            }
            if (f[1] != "S" && f[1] != "V" && f[1] != "R")
            {
                return "25";
            }
            decimal quantity = ParseAmount(f[6]);
            decimal price = ParseAmount(f[7]);
            decimal amount = Math.Round(quantity * price, 2) * (f[1] == "S" ? 1 : -1);
            if (current == null)
            {
                OpenDocument(selectedTable.HasValue ? DocumentKind.Order : DocumentKind.Sale);
                if (current.Kind == DocumentKind.Order)
                {
                    current.Table = openTables[selectedTable.Value];
                    current.Order = new Order { Number = ++orderCounter };
                    current.Table.Orders.Add(current.Order);
                }
            }
            var line = new Line { Description = f[3] + f[4], Quantity = quantity, Price = price, Amount = amount };
            line.Id = current.Table != null ? current.Table.NextLineId++ : current.Lines.Count + 1;
            current.Lines.Add(line);
            current.Order?.Lines.Add(line);
            return Ok(line.Id, current.Order?.Number ?? 0);
        }

        private string Discount(string[] f)
        {
            if (current == null)
            {
                return "40";
            }
            if (current.InPayment)
            {
                return "45";
            }
            // A discount or markup in sales belongs to the line before it and shares its id.
            decimal amount = ParseAmount(f[5]);
            var line = new Line { Description = f[3] + f[4], Quantity = 1, Price = amount, Amount = f[1] == "1" || f[1] == "2" ? -amount : amount };
            line.Id = f[1] == "1" || f[1] == "3" ? current.Lines.LastOrDefault()?.Id ?? 0 : 0;
            current.Lines.Add(line);
            current.Order?.Lines.Add(line);
            return Ok();
        }

        private string VoidLast()
        {
            if (current == null || current.InPayment || current.Lines.Count == 0)
            {
                return "7C";
            }
            var line = current.Lines[current.Lines.Count - 1];
            current.Lines.Remove(line);
            current.Order?.Lines.Remove(line);
            return Ok();
        }

        private string Payment(string[] f)
        {
            if (current == null)
            {
                return "40";
            }
            string type = f[1];
            decimal amount = ParseAmount(f[4]);
            if (type == "99")
            {
                var card = current.PendingCard;
                if (card == null)
                {
                    return Ok(Cents(current.Balance), 0);
                }
                current.PendingCard = null;
                current.Paid += card.Amount;
                current.Payments.Add($"{(card.Type == "7" ? "IRIS" : "CARD")} EFTPOS {card.EftPosId} {Money(card.Amount)}");
                string now = DateTime.Now.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture);
                string record = string.Join("|", current.Payments.Count, "EFTPOSTRX", "00", card.EftPosId, Money(card.Amount),
                    card.Type == "7" ? "IRIS" : "VISA", "************0000", "T" + card.EftPosId.ToString("D7"), "1",
                    current.Payments.Count.ToString("D6"), "A" + current.Payments.Count.ToString("D5"), now.Substring(0, 12), now, "SALE",
                    "STAND-IN", "OK", "0.00", "APPROVED");
                return Ok(Cents(current.Balance), 0, record);
            }
            if (type == "2" || type == "7")
            {
                int id = int.Parse(f[5]);
                current.InPayment = true;
                if (!IsProgrammed(id))
                {
                    return Ok(Cents(current.Balance), 2, $"EFTPOS {id} is not programmed");
                }
                if (current.PendingCard == null)
                {
                    current.PendingCard = new CardPayment
                    {
                        EftPosId = id,
                        Type = type,
                        Amount = amount > 0 ? Math.Min(amount, current.Balance) : current.Balance
                    };
                }
                return "9E";
            }
            current.InPayment = true;
            current.Paid += amount;
            current.Payments.Add($"{f[2]} {Money(amount)}");
            return Ok(Cents(current.Balance), current.Balance == 0 ? 0 : 1);
        }

        private string CancelPayment()
        {
            if (current == null)
            {
                return "40";
            }
            if (!current.InPayment)
            {
                return "5B";
            }
            current.InPayment = false;
            current.Paid = 0;
            current.PendingCard = null;
            current.Payments.Clear();
            return Ok();
        }

        private string CashInOut(string[] f)
        {
            if (current != null)
            {
                return "41";
            }
            OpenDocument(f[1] == "1" ? DocumentKind.CashOut : DocumentKind.CashIn);
            decimal amount = ParseAmount(f[2]);
            current.Lines.Add(new Line { Description = f[3], Quantity = 1, Price = amount, Amount = amount });
            return Ok();
        }

        private string CloseOrCancel(string type)
        {
            if (type != "1" && type != "2")
            {
                return "B4";
            }
            if (current == null)
            {
                return "40";
            }
            if (type == "2")
            {
                current.Table?.Orders.Remove(current.Order);
                current = null;
                selectedTable = null;
                return Ok();
            }
            if (current.Balance > 0)
            {
                return "71";
            }
            var document = current;
            current = null;
            selectedTable = null;
            if (document.Kind == DocumentKind.Order)
            {
                return Ok(document.Order.Number);
            }
            var lines = document.Lines.Select(l => $"{l.Description} {l.Quantity:0.###} x {Money(l.Price)} = {Money(l.Amount)}").ToList();
            lines.Add($"TOTAL {Money(document.Total)}");
            lines.AddRange(document.Payments);
            if (document.Kind == DocumentKind.CashIn)
            {
                dailyCashIn += document.Total;
            }
            else if (document.Kind == DocumentKind.CashOut)
            {
                dailyCashOut += document.Total;
            }
            else if (document.Kind == DocumentKind.Return)
            {
                dailyReturns += document.Total;
            }
            else
            {
                dailySales += document.Total;
            }
            return Ok(IssueReceipt(document.Kind.ToString().ToUpperInvariant(), lines));
        }

        /// <summary>
        /// Gives the next receipt number to a closed document, keeps it in the journal and queues
        /// its file.
        /// </summary>
        private int IssueReceipt(string title, List<string> lines)
        {
            lastReceipt++;
            dailyReceipts++;
            lines.Insert(0, $"{title} {lastReceipt}");
            lines.Add(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            journal[lastReceipt] = lines.Select(Clean).ToList();
            QueueFile($"{DeviceId}_{lastZ + 1:D4}_{lastReceipt:D6}_a.txt", journal[lastReceipt]);
            Console.WriteLine($"   [receipt {lastReceipt}] {string.Join(" | ", journal[lastReceipt])}");
            return lastReceipt;
        }

        #endregion

        #region Files and reports

        private void QueueFile(string name, List<string> lines)
        {
            pendingFiles.Enqueue(new JournalFile { Folder = (lastZ + 1).ToString("D4"), Name = name, Lines = lines });
            usedBytes += lines.Sum(l => Encoding.UTF8.GetByteCount(l) + 2);
        }

        private string NextFilePart()
        {
            if (sending == null)
            {
                if (pendingFiles.Count == 0)
                {
                    return Ok(3);
                }
                sending = pendingFiles.Dequeue();
                sendingLine = 0;
                return Ok(0, sending.Folder, sending.Name);
            }
            if (sendingLine < sending.Lines.Count)
            {
                return Ok(1, sending.Lines[sendingLine++]);
            }
            sending = null;
            return Ok(2);
        }

        private string NextReceiptLine()
        {
            if (readingLines == null)
            {
                return "35";
            }
            string line = readingLines[readingLine++];
            bool more = readingLine < readingLines.Count;
            if (!more)
            {
                readingLines = null;
            }
            // The one reply without status bytes: the more-lines flag, then the line.
            return $"00/{(more ? 1 : 0)}/{line}";
        }

        private string DayClose()
        {
            if (openTables.Count > 0)
            {
                return "AA";
            }
            var lines = new List<string>
            {
                $"Z {lastZ + 1}",
                $"RECEIPTS {dailyReceipts}",
                $"SALES {Money(dailySales)}",
                $"RETURNS {Money(dailyReturns)}",
                $"CASH IN {Money(dailyCashIn)}",
                $"CASH OUT {Money(dailyCashOut)}",
                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture)
            };
            QueueFile($"{DeviceId}_{lastZ + 1:D4}_z.txt", lines);
            lastZ++;
            zReports.Add(new ZReport { Number = lastZ, Date = DateTime.Today, Lines = lines });
            zNotSentToGsis.Add(lastZ);
            dayOpen = false;
            dailyReceipts = 0;
            dailySales = dailyReturns = dailyCashIn = dailyCashOut = 0;
            Console.WriteLine($"   [Z {lastZ}] {string.Join(" | ", lines)}");
            return Ok(lastZ);
        }

        private string Report(string type)
        {
            switch (type)
            {
                case "1":
                    Console.WriteLine($"   [X report] receipts {dailyReceipts}, sales {Money(dailySales)}, returns {Money(dailyReturns)}, cash in {Money(dailyCashIn)}, cash out {Money(dailyCashOut)}");
                    return Ok();
                case "2":
                    // The day's files must have been read before the check passes.
                    return pendingFiles.Count > 0 || sending != null ? "3D" : Ok();
                case "9":
                    return zReports.Count == 0 ? "15" : PrintZReports(zReports.Skip(zReports.Count - 1));
            }
            return "B4";
        }

        private string PrintZReports(IEnumerable<ZReport> reports)
        {
            int count = 0;
            foreach (var report in reports)
            {
                count++;
                Console.WriteLine($"   [Z report copy] {string.Join(" | ", report.Lines)}");
            }
            return Ok(count);
        }

        #endregion

        #region Tables

        private Table OpenTable(int index)
        {
            if (!openTables.TryGetValue(index, out var table))
            {
                table = new Table { Index = index };
                openTables.Add(index, table);
                dayOpen = true;
            }
            return table;
        }

        private string TableDefinition(string[] f)
        {
            int index = int.Parse(f[2]);
            if (index < 0 || index > 999)
            {
                return "05";
            }
            if (f[1] == "0")
            {
                tableDefinitions[index] = new[] { f[3], f[4], f[5] };
                return Ok();
            }
            var definition = tableDefinitions.TryGetValue(index, out var d) ? d : new[] { "1", "", "" };
            return Ok(index, definition[0], definition[1], definition[2]);
        }

        private string TableOperation(string[] f)
        {
            int index = f[2] == "" ? 0 : int.Parse(f[2]);
            if (index < 0 || index > 999)
            {
                return "05";
            }
            openTables.TryGetValue(index, out var table);
            switch (f[1])
            {
                case "0":
                    if (tableDefinitions.TryGetValue(index, out var definition) && definition[0] != "1")
                    {
                        return "BF";
                    }
                    table = OpenTable(index);
                    selectedTable = index;
                    return Ok(index, table.Orders.Count, table.Total);
                case "1":
                    if (table == null)
                    {
                        return "C4";
                    }
                    Console.WriteLine($"   [table {index} bill] {string.Join(" | ", table.Orders.SelectMany(o => o.Lines).Select(l => $"{l.Description} {Money(l.Amount)}"))} TOTAL {Money(table.Total)}");
                    return Ok(index, table.Total);
                case "3":
                    if (table == null)
                    {
                        return "AB";
                    }
                    string payment = f[5];
                    if (!new[] { "1", "2", "3", "4", "5", "6", "7", "10" }.Contains(payment))
                    {
                        return "D2";
                    }
                    if ((payment == "2" || payment == "7") && !IsProgrammed(f[14] == "" ? 0 : int.Parse(f[14])))
                    {
                        return "9F";
                    }
                    return Ok(CloseTable(table, $"PAYMENT {payment} {Money(table.Total)}"), table.Total);
                case "4":
                    return TransferTable(table, f[3] == "" ? -1 : int.Parse(f[3]));
                case "5":
                    return ReturnFromTable(table, f[3] == "" ? 0 : int.Parse(f[3]), f[4], f[5] == "" ? 0 : int.Parse(f[5]));
                case "10":
                    int from = Math.Min(index, int.Parse(f[3])), to = Math.Max(index, int.Parse(f[3]));
                    var listed = openTables.Values.Where(t => t.Index >= from && t.Index <= to).OrderBy(t => t.Index).ToList();
                    foreach (var open in listed)
                    {
                        Console.WriteLine($"   [open table {open.Index}] orders {open.Orders.Count}, total {Money(open.Total)}");
                    }
                    return Ok(listed.Count);
                case "13":
                    return Ok(table == null ? 0 : 1, table?.Orders.Count ?? 0, table?.Total ?? 0m);
                case "14":
                    var all = openTables.Values.ToList();
                    foreach (var open in all)
                    {
                        CloseTable(open, $"CASH {Money(open.Total)}");
                    }
                    return Ok(all.Count);
                case "15":
                    selectedTable = null;
                    return Ok();
            }
            return "B4";
        }

        private int CloseTable(Table table, string payment)
        {
            openTables.Remove(table.Index);
            if (selectedTable == table.Index)
            {
                selectedTable = null;
            }
            dailySales += table.Total;
            var lines = table.Orders.SelectMany(o => o.Lines.Select(l => $"ORDER {o.Number} {l.Description} {l.Quantity:0.###} x {Money(l.Price)} = {Money(l.Amount)}")).ToList();
            lines.Add($"TOTAL {Money(table.Total)}");
            lines.Add(payment);
            return IssueReceipt($"TABLE {table.Index} RECEIPT", lines);
        }

        private string TransferTable(Table source, int destinationIndex)
        {
            if (source == null)
            {
                return "AB";
            }
            if (destinationIndex < 0 || destinationIndex > 999 || destinationIndex == source.Index)
            {
                return "05";
            }
            var destination = OpenTable(destinationIndex);
            var pairs = new List<object> { source.Orders.Count };
            foreach (var order in source.Orders)
            {
                int oldNumber = order.Number;
                order.Number = ++orderCounter;
                foreach (var line in order.Lines)
                {
                    line.Id = destination.NextLineId++;
                }
                destination.Orders.Add(order);
                pairs.Add($"{oldNumber}-{source.Index}|{order.Number}-{destination.Index}");
            }
            source.Orders.Clear();
            openTables.Remove(source.Index);
            if (selectedTable == source.Index)
            {
                selectedTable = null;
            }
            return Ok(pairs.ToArray());
        }

        /// <summary>
        /// Returns a line (type 0), an order (1) or the whole table (2). A line or an order opens a
        /// return receipt with nothing to pay; the table stays open until it is closed.
        /// </summary>
        private string ReturnFromTable(Table table, int orderNumber, string type, int lineId)
        {
            if (table == null)
            {
                return "AB";
            }
            if (type == "2")
            {
                decimal total = table.Total;
                table.Orders.Clear();
                return Ok(table.Index, total);
            }
            if (current != null)
            {
                return "41";
            }
            var returned = new List<Line>();
            foreach (var order in table.Orders.Where(o => orderNumber == 0 || o.Number == orderNumber))
            {
                if (type == "1")
                {
                    returned.AddRange(order.Lines);
                    order.Lines.Clear();
                }
                else
                {
                    returned.AddRange(order.Lines.Where(l => l.Id == lineId));
                    order.Lines.RemoveAll(l => l.Id == lineId);
                }
            }
            if (returned.Count == 0 || (type == "1" && orderNumber == 0))
            {
                return "B9";
            }
            table.Orders.RemoveAll(o => o.Lines.Count == 0);
            OpenDocument(DocumentKind.Return);
            current.Lines.AddRange(returned);
            return Ok(table.Index, returned.Sum(l => l.Amount));
        }

        #endregion

        #region EFTPOS

        private string[] EftPosFields(int id)
        {
            if (!eftPos.TryGetValue(id, out var fields))
            {
                fields = new[] { "E", "1", id.ToString(), "0", "0", "0", "0.0.0.0", "", "1", "0", "0", "0", "0", "0", "0", "", "", "0000000000", "0", "1", "0" };
            }
            return fields;
        }

        private bool IsProgrammed(int id)
        {
            return EftPosFields(id)[3] != "0";
        }

        private string EftPosCommand(string[] f)
        {
            int id = int.Parse(f[2]);
            switch (f[1])
            {
                case "0":
                    var e = EftPosFields(id);
                    bool middleware = e[3] == "2";
                    return Ok(e[3] == "0" ? "0" : "1", e[6], e[4], e[7], e[8], e[5], e[9], e[10], e[11], e[12], e[13], e[14],
                        e[16], middleware ? "1" : "0", e[15], middleware ? e[16] : "", e[17], e[18], e[19], e[20]);
                case "1":
                    var fields = (string[])EftPosFields(id).Clone();
                    Keep(fields, f);
                    eftPos[id] = fields;
                    return Ok();
                case "4":
                    eftPos.Remove(id);
                    return Ok();
                case "2":
                case "3":
                case "5":
                case "6":
                    Console.WriteLine($"   [EFTPOS {id}] command {f[1]}");
                    return Ok();
            }
            return "B4";
        }

        #endregion

        #region Values

        /// <summary>
        /// Reads a plain amount with '.' decimals; a ',' or any other sign makes the command fail.
        /// </summary>
        public static decimal ParseAmount(string text)
        {
            if (text == "")
            {
                return 0;
            }
            return decimal.Parse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }

        private static string Money(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static long Cents(decimal amount)
        {
            return (long)Math.Round(amount * 100);
        }

        private static DateTime ParseDate(string ddMMyy)
        {
            return DateTime.ParseExact(ddMMyy, "ddMMyy", CultureInfo.InvariantCulture);
        }

        private static string Clean(string line)
        {
            return line.Replace('/', '-');
        }

        #endregion

        private enum DocumentKind
        {
            Sale,
            Order,
            Return,
            CashIn,
            CashOut
        }

        private class Line
        {
            public int Id;
            public string Description;
            public decimal Quantity;
            public decimal Price;
            public decimal Amount;
        }

        private class Order
        {
            public int Number;
            public readonly List<Line> Lines = new List<Line>();
        }

        private class Table
        {
            public int Index;
            public int NextLineId = 1;
            public readonly List<Order> Orders = new List<Order>();
            public decimal Total => Orders.Sum(o => o.Lines.Sum(l => l.Amount));
        }

        private class CardPayment
        {
            public int EftPosId;
            public string Type;
            public decimal Amount;
        }

        /// <summary>
        /// The open receipt. Only a sale is paid for: an order, a return and a cash in or out have
        /// nothing to pay.
        /// </summary>
        private class Document
        {
            public DocumentKind Kind;
            public Table Table;
            public Order Order;
            public bool InPayment;
            public decimal Paid;
            public CardPayment PendingCard;
            public readonly List<Line> Lines = new List<Line>();
            public readonly List<string> Payments = new List<string>();
            public decimal Total => Lines.Sum(l => l.Amount);
            public decimal Balance => Kind == DocumentKind.Sale ? Math.Max(0, Total - Paid) : 0;
        }

        private class JournalFile
        {
            public string Folder;
            public string Name;
            public List<string> Lines;
        }

        private class ZReport
        {
            public int Number;
            public DateTime Date;
            public List<string> Lines;
        }
    }
}
