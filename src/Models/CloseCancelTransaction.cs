/*
 * Builds the close-or-cancel command "O/type/receipt number/document type/UID". The type goes as
 * its integer value, and a null receipt number or document type leaves its field empty.
 */
using System;

namespace GreekEcrs.CitizenIII.Models
{
    public class CloseCancelTransaction
    {
        public CloseCancelTransactionType Type { get; set; }

        public int? ReceiptNumber { get; set; }

        public int? DocumentType { get; set; }

        public string UID { get; set; } = "";

        public override string ToString()
        {
            return
                $"O/{(int) Type}/{(ReceiptNumber.HasValue ? ReceiptNumber.Value.ToString() : "")}/{(DocumentType.HasValue ? DocumentType.Value.ToString() : "")}/{UID}";
        }
    }
}
