/*
 * Return scope: 0 for an item, 1 for an order, 2 for a table.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum ReturnType
    {
        Item = 0,
        Order = 1,
        Table = 2
    }
}
