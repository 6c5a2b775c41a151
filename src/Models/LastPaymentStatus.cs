/*
 * PaymentFinished aliases NoInfo; both are 0 and cannot be told apart.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum LastPaymentStatus
    {
        NoInfo, PaymentInProgress, ErrorBeforeSendtoEftPos, PaymentFinished = NoInfo
    }
}
