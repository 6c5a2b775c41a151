/*
 * Discount or mark-up, on a sale or on the subtotal; values 1 to 4.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum DiscountMarkUpType
    {
        DiscountInSales = 1, DiscountInSubTotal = 2, MarkUpInSales = 3, MarkUpInSubTotal = 4
    }
}
