/*
 * Runs the PrintBill example through reflection, first against a simulated ICS Micro III fed
 * through a command file, then against local Citizen III devices, and checks what each register
 * received.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using GreekEcrs.CitizenIII;
using Xunit;

namespace GreekEcrs.Tests
{
    /// <summary>
    /// The example prints its bill on either register.
    /// </summary>
    [Collection("Citizen III device")]
    public class PrintBillExampleTests
    {
        private static void RunExample(params string[] args)
        {
            // Main is static and non-public, so it needs NonPublic binding, and wrapping args in
            // an object array passes it as Main's single parameter.
            var main = Assembly.Load("PrintBill").GetType("PrintBill.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void Example_prints_its_bill_on_both_registers()
        {
            var commandFile = Path.Combine(Directory.CreateTempSubdirectory("ics").FullName, "ecr.txt");
            using (var ics = new IcsMicroIIIDevice.IcsMicroIIIDevice(commandFile))
            {
                ics.Start();
                RunExample("ICSMicro", commandFile);
                // The example must leave exactly one command batch, holding two sale lines and
                // ending with a to1 line.
                var lines = Assert.Single(ics.Commands);
                Assert.Equal(2, lines.Count(l => l.StartsWith("\"plu\"")));
                Assert.StartsWith("\"to1\"", lines.Last());
            }

            using (CitizenIIIDeviceCollection.Start())
            {
                RunExample("CitizenIII", "127.0.0.1");
                var client = new CitizenIIIClient("127.0.0.1");
                // Receipt number 1 with no receipt left open shows the single bill was completed.
                Assert.Equal(1, client.ReadLastZNumber().LastReceiptNumber);
                Assert.False(client.ReadDeviceStatus().TransactionReceiptIsOpen);
                client.Dispose();
            }
        }
    }
}
