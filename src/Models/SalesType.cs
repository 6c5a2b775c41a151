/*
 * Sales categories with explicit codes 0 through 7.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum SalesType
    {
        Product = 0, Merchandise = 1, Services = 2, FixedAsset = 3, OtherIncome = 4, ThirdParty = 5, Fee = 6, OtherTax = 7
    }
}
