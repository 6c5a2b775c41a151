/*
 * Checks the exact fixed-width text IcsMicroIII.SaleItem returns for one item. Each case builds a
 * fresh register through Register and covers a plain sale, a sale with its discount shown, a
 * discount line, a return and a free item.
 */
using System.Globalization;
using PublicLib;
using Xunit;

namespace GreekEcrs.Tests
{
    /// <summary>
    /// The line rules of IcsMicroIII.SaleItem.
    /// </summary>
    public class IcsMicroIIIRulesTests
    {
        private static IcsMicroIII Register(bool showDiscount)
        {
            // Decimal formatting follows the current culture, so forcing the invariant culture
            // keeps the point separator the expected strings use.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            return new IcsMicroIII(new setting { DPH = new[] { 6m, 13m, 24m, 0m }, ShowDiscountInReceipt = showDiscount });
        }

        [Fact]
        public void Sale_item_writes_plu_mod_or_dis_lines()
        {
            var cola = new Tovar(true) { barcode = "5201", nazov = "Cola", mnozstvo = 2, cena = 10, cenapozlava = 8, povcena = 12, DPHType = 3 };

            // With the discount hidden, the line carries the discounted price 8.00 and rate 24,
            // picked from DPH by DPHType 3 counted from one.
            Assert.Equal("\"plu\" 5201         Cola                          2.000      8.00       24 3",
                Register(false).SaleItem(cola, false));

            // Showing the discount prints the list price 10.00 plus a mod line of (8 - 10) × 2 =
            // -4.00.
            Assert.Equal("\"plu\" 5201         Cola                          2.000     10.00       24 7\r\n\"mod\" -4.00",
                Register(true).SaleItem(cola, true));

            var discount = new Tovar(true) { nazov = "Discount", mnozstvo = 2, cenapozlava = -1.5m, DPHType = 1 };
            // A negative price becomes a dis line of its size alone, 1.50, not multiplied by the
            // quantity 2.
            Assert.Equal("\"dis\" 1.50", Register(false).SaleItem(discount, false));

            var returned = new Tovar(true) { nazov = "Cola", mnozstvo = -2, cenapozlava = 3.5m, DPHType = 3 };
            // A negative quantity becomes a mod line of -2 × 3.5 = -7.00.
            Assert.Equal("\"mod\" -7.00", Register(false).SaleItem(returned, false));

            // A free item at 0% VAT: no division by its zero povcena, and the no-VAT flag 0.
            var free = new Tovar(true) { barcode = "5203", nazov = "Water", mnozstvo = 1, DPHType = 4 };
            Assert.Equal("\"plu\" 5203         Water                         1.000      0.00        0 0\r\n\"mod\" -0.00",
                Register(true).SaleItem(free, false));
        }
    }
}
