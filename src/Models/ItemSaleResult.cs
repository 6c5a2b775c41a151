/*
 * Holds the parsed reply to an item sale, where both ids being nonzero marks a restaurant order
 * and the response code decides success.
 */
namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 安心ECR的 4a 指令的回复
    /// </summary>
    public class ItemSaleResult
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public int OrderNumber { get; set; }

        /// <summary>
        /// 开台菜单的Id
        /// </summary>
        public int ItemLineId { get; set; }

        /// <summary>
        /// 指令回复信息，00000点菜成功，还有其他出错的
        /// </summary>
        public string ResponseCode { get; set; }

        public bool IsRestaurantOrder
        {
            // A zero in either OrderNumber or ItemLineId makes this false.
            get { return OrderNumber != 0 && ItemLineId != 0; }
        }

        public bool IsSuccessful
        {
            get
            {
                // Any code that begins with "00" counts as success. A null ResponseCode throws
                // here.
                return ResponseCode.StartsWith("00");
            }
        }

        public string Doklad { get; set; }

        public int ItemId { get; set; }

        public override string ToString()
        {
            // Plain sales print only the response code; restaurant orders add both ids on separate
            // lines.
            if (!IsRestaurantOrder)
                return ResponseCode;

            return $"OrderNumber:{OrderNumber}\r\nItemLineId:{ItemLineId}\r\n Full response:{ResponseCode}";
        }
    }
}
