/*
 * Holds whether a table is closed, along with its order count and total. ToString lists every
 * public property through reflection.
 */
using System.Linq;
using System.Text;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 台台状态信息（开台状态，关联点单数量和金额）
    /// </summary>
    public class OpenTableStatus
    {
        /// <summary>
        /// 开台状态
        /// </summary>
        public bool IsClosed { get; set; }
        
        /// <summary>
        /// 关联账单数量
        /// </summary>
        public int OrdersCount { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in this.GetType().GetProperties())
            {
                // Each property is written as "Name:value" on its own line, for example
                // "OrdersCount:3". The line order follows what GetProperties returns.
                sb.Append(item.Name).Append(":").Append(item.GetValue(this)).AppendLine();
            }
            return sb.ToString();
        }
    }
}
