/*
 * Document kind: receipt is 0, invoice is 1.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum DocumentType
    {
        Receipt = 0, Invoice = 1
    }
}
