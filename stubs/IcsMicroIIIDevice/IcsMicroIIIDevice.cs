// A plain stand-in for the ICS Micro III / AlgoBox III fiscal register, a device that is not
// rebuilt here. It takes the command files that GreekEcrs.IcsMicroIII writes, keeps restaurant
// tables in memory by name and answers in output.prn beside the command file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace IcsMicroIIIDevice
{
    public class IcsMicroIIIDevice : IDisposable
    {
        private static readonly TimeSpan AnswerWait = TimeSpan.FromSeconds(2);

        private readonly string commandFile;
        private readonly string outputFile;
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();
        private readonly List<string[]> commands = new List<string[]>();
        private int lastReceipt;
        private int lastOrder;
        private volatile bool stopped;

        public IcsMicroIIIDevice(string commandFilePath)
        {
            commandFile = Path.GetFullPath(commandFilePath);
            outputFile = Path.Combine(Path.GetDirectoryName(commandFile), "output.prn");
        }

        /// <summary>
        /// The lines of each command file taken so far.
        /// </summary>
        public IReadOnlyList<string[]> Commands
        {
            get
            {
                lock (commands)
                {
                    return commands.ToList();
                }
            }
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
            Console.WriteLine($"ICS Micro III stand-in watching {commandFile}");
        }

        public void Dispose()
        {
            stopped = true;
        }

        private void Run()
        {
            while (!stopped)
            {
                Thread.Sleep(100);
                string text = ReadWhole();
                if (text == null)
                {
                    continue;
                }
                var written = File.GetLastWriteTimeUtc(commandFile);
                var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Console.WriteLine($"<- {commandFile}");
                foreach (var line in lines)
                {
                    Console.WriteLine($"   {line}");
                }
                string answer;
                try
                {
                    answer = Execute(lines);
                }
                catch (Exception ex)
                {
                    answer = $"resFile = output.prn\r\nerror = {ex.Message}\r\nreceipt = 0,,0\r\nexitcode = 1\r\n";
                }
                File.WriteAllText(outputFile, answer);
                Console.WriteLine("-> output.prn");
                Console.Write(answer);
                lock (commands)
                {
                    commands.Add(lines);
                }
                WaitForTheClient(text, written);
            }
        }

        /// <summary>
        /// The command file's text once it is complete: the same on two reads in a row.
        /// </summary>
        private string ReadWhole()
        {
            try
            {
                if (!File.Exists(commandFile))
                {
                    return null;
                }
                string first = File.ReadAllText(commandFile);
                Thread.Sleep(50);
                string second = File.ReadAllText(commandFile);
                return first.Length > 0 && first == second && first.EndsWith("\n") ? first : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Waits a short while for the client to delete the files, then takes the command file
        /// itself, unless the client has written a new one meanwhile.
        /// </summary>
        private void WaitForTheClient(string text, DateTime written)
        {
            var until = DateTime.UtcNow + AnswerWait;
            while (DateTime.UtcNow < until)
            {
                Thread.Sleep(50);
                if (!IsSameCommand(text, written))
                {
                    return;
                }
            }
            if (IsSameCommand(text, written))
            {
                File.Delete(commandFile);
            }
        }

        private bool IsSameCommand(string text, DateTime written)
        {
            try
            {
                return File.Exists(commandFile) && File.GetLastWriteTimeUtc(commandFile) == written && File.ReadAllText(commandFile) == text;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one command file. Lines between "tbo" and "tbc" are a table's order; without "tbo"
        /// the file is a receipt.
        /// </summary>
        private string Execute(string[] lines)
        {
            Table table = null;
            var receipt = new Table();
            int orderId = 0;
            bool closed = false;
            foreach (var line in lines)
            {
                int space = line.IndexOf(' ');
                string code = space < 0 ? line : line.Substring(0, space);
                string rest = space < 0 ? "" : line.Substring(space + 1);
                var target = table ?? receipt;
                switch (code)
                {
                    case "\"tbo\"":
                        if (!tables.TryGetValue(rest, out table))
                        {
                            table = new Table { Name = rest };
                            tables.Add(rest, table);
                        }
                        break;
                    case "\"plu\"":
                        var fields = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        target.Total += Math.Round(ParseAmount(fields[fields.Length - 4]) * ParseAmount(fields[fields.Length - 3]), 2);
                        break;
                    case "\"mod\"":
                        target.Total += ParseAmount(rest);
                        break;
                    case "\"dis\"":
                        target.Total -= ParseAmount(rest);
                        break;
                    case "\"tbc\"":
                        orderId = ++lastOrder;
                        target.LastOrder = orderId;
                        break;
                    case "\"to\"":
                        closed = true;
                        break;
                    default:
                        if (code.StartsWith("\"to"))
                        {
                            var payment = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            target.Paid += ParseAmount(payment[1]);
                            closed |= target.Paid >= target.Total;
                        }
                        break;
                }
            }
            var document = table ?? receipt;
            int number = 0;
            if (table == null || closed)
            {
                number = ++lastReceipt;
                if (table != null)
                {
                    tables.Remove(table.Name);
                }
            }
            string total = document.Total.ToString("0.00", CultureInfo.InvariantCulture);
            string paid = document.Paid.ToString("0.00", CultureInfo.InvariantCulture);
            var answer = new StringBuilder();
            answer.AppendLine("resFile = output.prn");
            answer.AppendLine($"recStatus = {(table == null || closed ? "closed" : "open")};{total};{paid}");
            answer.AppendLine($"receipt = {number},{table?.Name},{(orderId != 0 ? orderId : table?.LastOrder ?? 0)}");
            answer.AppendLine($"exitcode = 0");
            return answer.ToString();
        }

        /// <summary>
        /// Reads an amount written with '.' or ',' decimals: where both appear the last one is the
        /// decimal separator and the other groups thousands; a lone ',' is a decimal comma.
        /// </summary>
        public static decimal ParseAmount(string text)
        {
            char separator = text.LastIndexOf(',') > text.LastIndexOf('.') ? ',' : '.';
            string plain = text.Replace(separator == ',' ? "." : ",", "").Replace(',', '.');
            return decimal.Parse(plain, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }

        private class Table
        {
            public string Name;
            public decimal Total;
            public decimal Paid;
            public int LastOrder;
        }
    }
}
