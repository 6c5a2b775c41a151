// Prints a bill through the GreekEcrs facades, as a point-of-sale program does:
// dotnet run --project examples/PrintBill -- <FiscalPrinterType> <VarosTMAddress>
using System;
using PublicLib;

namespace PrintBill
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var setting = new setting { FiscalPrinterType = args[0], VarosTMAddress = args[1], DPH = new[] { 6m, 13m, 24m } };
            bool fileRegister = setting.FiscalPrinterType == "ICSMicro" || setting.FiscalPrinterType == "AlgoBoxIII";

            var bill = new BillInfo(setting) { Payway = fileRegister ? BillInfo.Payways.Hotovost : BillInfo.Payways.Naxtoi, Prijem = 7.5m };
            var goods = bill.get_GoodsListForStore(bill.isWipe);
            // Id, Doklad, Barcode, Nazov, Mnozstvo, cena, pcena, povcena, Cenapozlava, Suma, DPH, DPHType, primaryPackage
            goods.Rows.Add(1, "1", "5201234567890", "Espresso", 2.0, 2.5m, 2.5m, 2.5m, 2.5m, 5m, 24m, 3, false);
            goods.Rows.Add(2, "1", "5209876543210", "Croissant", 1.0, 2.5m, 2.5m, 2.5m, 2.5m, 2.5m, 13m, 2, false);

            if (fileRegister)
            {
                Console.WriteLine("PrintReciept: " + new GreekEcrs.Receipt(setting).PrintReciept(ref bill, false));
            }
            else
            {
                var receipt = new GreekEcrs.CitizenIII.Receipt(setting);
                Console.WriteLine("PrintReciept: " + receipt.PrintReciept(bill));
                var payment = receipt.SetPayment(bill);
                Console.WriteLine("SetPayment: " + (payment == null ? "paid and closed" : $"{payment.PaymentStatus}, balance {payment.BalanceToPay}"));
            }
        }
    }
}
