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
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            return new IcsMicroIII(new setting { DPH = new[] { 6m, 13m, 24m }, ShowDiscountInReceipt = showDiscount });
        }

        [Fact]
        public void Sale_item_writes_plu_mod_or_dis_lines()
        {
            var cola = new Tovar(true) { barcode = "5201", nazov = "Cola", mnozstvo = 2, cena = 10, cenapozlava = 8, povcena = 12, DPHType = 3 };

            Assert.Equal("\"plu\" 5201         Cola                          2.000      8.00       24 3",
                Register(false).SaleItem(cola, false));

            Assert.Equal("\"plu\" 5201         Cola                          2.000     10.00       24 7\r\n\"mod\" -4.00",
                Register(true).SaleItem(cola, true));

            var discount = new Tovar(true) { nazov = "Discount", mnozstvo = 2, cenapozlava = -1.5m, DPHType = 1 };
            Assert.Equal("\"dis\" 1.50", Register(false).SaleItem(discount, false));

            var returned = new Tovar(true) { nazov = "Cola", mnozstvo = -2, cenapozlava = 3.5m, DPHType = 3 };
            Assert.Equal("\"mod\" -7.00", Register(false).SaleItem(returned, false));
        }
    }
}
