/*
 * Prepayment kinds numbered 1 to 4; no member has value 0.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum PrepaymentType
    {
        Invoice = 1, TaxFree = 2, General = 3, ThirdParty = 4
    }
}
