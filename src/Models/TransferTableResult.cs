/*
 * Holds pairs of old and new order numbers from a table transfer. GetNewNumers finds the new
 * numbers for an old order number, and ToString lists every pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GreekEcrs.CitizenIII.Models
{
    public class TransferTableResult
    {
        public List<KeyValuePair<OrderNumbers, OrderNumbers>> NumbersContainer { get; set; }

        public OrderNumbers GetNewNumers(string OlderNumber)
        {
            if (NumbersContainer != null && NumbersContainer.Count > 0)
            {
                // When several keys match, the first one wins. When none match, FirstOrDefault
                // yields a default pair whose Value is null, so null is returned.
                return NumbersContainer.Where(n => n.Key.OrderNumber == OlderNumber).FirstOrDefault().Value;
            }
            return null;

        }

        public override string ToString()
        {

            StringBuilder stringBulder = new StringBuilder();
            // Unlike GetNewNumers, this does not check NumbersContainer, so a null list throws
            // here.
            foreach (var item in NumbersContainer)
            {
                stringBulder.Append("From OrderId:").Append(item.Key.TableIndex).Append(" ItemId:")
                    .Append(item.Key.OrderNumber).Append(", To OrderId:").Append(item.Value.TableIndex).Append(" NewItemId:")
                    .Append(item.Value.OrderNumber).AppendLine();
            }
            return stringBulder.ToString();
        }
    }

    public class OrderNumbers
    {
        public string OrderNumber { get; set; }

        public int TableIndex { get; set; }
    }
}
