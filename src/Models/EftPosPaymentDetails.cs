/*
 * Carries the fields reported for one EFT POS transaction, from amounts and identifiers to status
 * and error texts. It has no behaviour of its own.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public class EftPosPaymentDetails
    {
        public int Index { get; set; }

        public int EftPosIndex { get; set; }

        public string CommandSentinEftPos { get; set; } = "";

        public string ErrorcodeFromEftPos { get; set; } = "";

        public decimal Amount { get; set; }

        /// <summary>
        /// From here to BankId the strings have no initializer and start null. The strings around
        /// them start empty.
        /// </summary>
        public string BatchNum { get; set; }

        public string Stan { get; set; }

        public string Authcode { get; set; }

        public string RRN { get; set; }

        public string TransDatetime { get; set; }

        public string TxnType { get; set; }

        public string BankId { get; set; }

        public decimal TipAmount { get; set; }

        public string CardType { get; set; } = "";

        public string CardpanMasked { get; set; } = "";

        public string TerminalId { get; set; } = "";

        public string TxnEcrStatus { get; set; } = "";

        public string ErrorDescription { get; set; } = "";
    }
}
