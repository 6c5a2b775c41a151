using System.Globalization;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 支付信息
    /// </summary>
    public class Payment
    {
        /// <summary>
        /// 支付类型
        /// </summary>
        public PaymentType Type { get; set; }

        private string description = "";

        /// <summary>
        /// 支付描述(最多35个字符)
        /// </summary>
        public string Description
        {
            get { return description; }
            // Text longer than 35 characters is split: the first 35 stay here and the next 35 go
            // to ExtendedDescription. Anything past 70 is dropped, so 80 characters keep 35 + 35.
            // A value of 35 characters or fewer leaves ExtendedDescription as it was.
            set
            {
                description = value;
                if (description.Length > 35)
                {
                    description = value.Substring(0, 35);
                    ExtendedDescription = value.Substring(35, System.Math.Min(35, value.Length - 35));
                }
            }
        }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// eftpos机ID
        /// </summary>
        public int? EftPosId { get; set; }

        /// <summary>
        /// 信用卡交易类型
        /// </summary>
        public EftPosTransactionType? EftPosTransactionType { get; set; }

        /// <summary>
        /// 追加支付说明，可不填
        /// </summary>
        public string ExtendedDescription { get; set; } = "";

        /// <summary>
        /// Eftpos终端编号
        /// </summary>
        public string EftPosTid { get; set; } = "";

        /// <summary>
        /// 直连模式下使用无卡信用卡交易类型，base64url编码的eftpos打印出的流水号Uid
        /// </summary>
        public string Base64UrlEftPopsReply { get; set; } = "";

        public override string ToString()
        {
            // This is the "5" payment command. The amount uses invariant "F2", so 1234.5 becomes
            // "1234.50". An unset EftPosId or transaction type is sent as an empty field.
            return string.Format("5/{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}", (int)Type, Description, ExtendedDescription,
                Amount.ToString("F2", CultureInfo.InvariantCulture), EftPosId, EftPosTransactionType.HasValue ? ((int)EftPosTransactionType).ToString() : "", EftPosTid, Base64UrlEftPopsReply);
        }
    }
}
