/*
 * Transfer scope with implicit values: 0 for full, 1 for partial.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum TransferType
    {
        FullTransfer, PartialTransfer
    }
}
