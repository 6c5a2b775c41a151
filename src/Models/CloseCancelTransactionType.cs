/*
 * Codes 0 to 6 for opening, closing or cancelling receipts, including the token and credit
 * variants.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum CloseCancelTransactionType
    {
        OpenReceipt = 0,
        CloseOpenReceipt = 1,
        CancelOpenReceipt = 2,
        CancelDailyClosedReceipt = 3,
        OpenCreditReceipt = 4,
        OpenReceiptByToken = 5,
        OpenCreditReceiptByToken = 6
    }
}
