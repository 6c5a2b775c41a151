/*
 * Connects to a CitizenIII device at the address in the first argument, or a built-in default, and
 * prints its status. If a receipt is open, it pays it with a zero cash amount and closes it once
 * the reply shows the payment finished with nothing left to pay. It then prints a final closure
 * for table 1 and waits for Enter.
 */
using GreekEcrs.CitizenIII;
using GreekEcrs.CitizenIII.Models;
using System;

namespace CitizenIII {

    internal class Program {

        private static void Main(string[] args) {
            var client = new CitizenIIIClient(args.Length > 0 ? args[0] : "10.130.12.44");
            var status = client.ReadDeviceStatus();
            Console.WriteLine("ReadDeviceStatus:");
            Console.WriteLine(status.ToString());

            if (status.TransactionReceiptIsOpen) {
                var result = client.Payment(new Payment { Amount = 0M, Description = "Test Payment", Type = PaymentType.Cash });
                Console.WriteLine("Payment Result:");
                Console.WriteLine(result);

                // The receipt is closed only when both checks hold; otherwise it stays open on the
                // device.
                if (result.PaymentStatus == LastPaymentStatus.PaymentFinished && result.BalanceToPay == 0) {
                    var closeTransaction = client.CloseOrCancelTransaction(new CloseCancelTransaction { Type = CloseCancelTransactionType.CloseOpenReceipt });
                    Console.WriteLine("CloseTransaction response");
                    Console.WriteLine(closeTransaction);
                }
            }

            Console.WriteLine(client.FinalClosureForTable(1, true, PaymentType.Cash, "", 0, 0));

            client.Dispose();
            Console.WriteLine("Press Enter to exit.");
            Console.ReadLine();
        }
    }
}
