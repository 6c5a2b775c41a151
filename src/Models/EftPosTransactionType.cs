/*
 * EFT/POS transaction kinds numbered 1 to 6; no member has value 0.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum EftPosTransactionType
    {
        Purchase = 1, InstalmentsPurchase = 2, Preauth_Completion = 3, mailOrder = 4, Reserved = 5, Refund = 6
    }
}
