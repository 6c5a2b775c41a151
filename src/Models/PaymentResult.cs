using System.Collections.Generic;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// finalclose指令回复的结果
    /// </summary>
    public class PaymentResult
    {
        /// <summary>
        /// 账单余额，在发票类型为24时，此回复信息中的账单金额大于用户支付给eftpos显示的金额
        /// </summary>
        public decimal BalanceToPay { get; set; }

        /// <summary>
        /// 账单状态
        /// </summary>
        public LastPaymentStatus PaymentStatus { get; set; }

        /// <summary>
        /// eftpos的响应描述
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// eftpos后台的打印数据
        /// </summary>
        public List<EftPosPaymentDetails> EftPosPaymentDetails { get; set; } = new List<EftPosPaymentDetails>();
    }
}
