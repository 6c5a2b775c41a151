namespace GreekEcrs.CitizenIII.Models
{
    // This refers to the type of the payment to be inserted when closing a receipt
    public enum PaymentType
    {
        /// <summary>
        /// Codes are not contiguous: 8 and 9 are skipped and the list jumps to 98 and 99. Keep each
        /// value as listed and don't rely on member order.
        /// </summary>
        Cash = 1, Cards = 2, Pending = 3, QRPayment = 4, Cheque = 5, Credit = 6, IRIS = 7, General = 10,
        /// <summary>
        /// Will send last EFTPOSTRN command to resend the failed eftpos transaction to EFTPOS
        /// If the transaction is approved and only sometime later we receive the eftpos transaction result
        /// this will be automatically cancelled.
        /// </summary>
        ResendToEftPos = 98,
        /// <summary>
        /// Sends the last EFTPOSTRX command. For a pending or status with 0053 error code or completion required warning.
        /// Will handle automatically the result and can be used also to get information about the last transaction.
        /// </summary>
        LastEftPosStatu = 99
    }
}
