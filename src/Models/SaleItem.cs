using System.Globalization;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 点餐的菜单基本信息；3a；不含菜品ID
    /// </summary>
    public class SaleItem
    {
        /// <summary>
        /// 产品编码，比如10
        /// </summary>
        public string OperationCode { get; set; }

        /// <summary>
        /// 菜单编码
        /// </summary>
        public string PLU { get; set; } = "";

        private string description = "";

        /// <summary>
        /// 菜名
        /// </summary>
        public string Description
        {
            get { return description; }
            // '/' is the field separator in the command, so it is replaced by '-'. Text over 30
            // characters spills into ExtendedDescription, so 75 characters give 30 + 30 and the
            // last 15 are dropped. This overwrites any ExtendedDescription set earlier.
            set
            {
                if (value.Length > 30)
                {
                    description = value.Substring(0, 30).Replace("/", "-");
                    ExtendedDescription = value.Substring(30, System.Math.Min(30, value.Length - 30)).Replace("/", "-");
                }
                else
                    description = value.Replace("/", "-");
            }
        }

        private string extendedDescription = "";

        /// <summary>
        /// 菜单额外描述，最多30字符
        /// </summary>
        public string ExtendedDescription
        {
            get { return extendedDescription; }
            // Truncated to 30 characters. A null value throws.
            set { extendedDescription = value.Substring(0, System.Math.Min(30, value.Length)).Replace("/", "-"); }
        }

        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { get; set; } = "";

        /// <summary>
        /// 数量
        /// </summary>
        public float Quantity { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 部分
        /// </summary>
        public int? DepartmentCode { get; set; }

        /// <summary>
        /// 税率，使用0~0.3
        /// </summary>
        public decimal VatRate { get; set; }

        /// <summary>
        /// 产品别
        /// </summary>
        public int? CategoryCode { get; set; }

        /// <summary>
        /// 销售方式
        /// </summary>
        public SalesType? SalesType { get; set; }

        /// <summary>
        /// 税种
        /// </summary>
        public FeeCategory? GeneralFeeCategory { get; set; }

        /// <summary>
        /// 增值税分类号，暂为未启用
        /// </summary>
        public int? VatExemptionCategory { get; set; }

        /// <summary>
        /// 人体专用药的分类，-1为没有分配到种类
        /// </summary>
        public int? FeeOTCCategory { get; set; }

        /// <summary>
        /// 扩展增值税分类，暂为未启用
        /// </summary>
        public int? ExtendedVatRateCategory { get; set; }

        /// <summary>
        /// This is the "3" sale-item command with fifteen fields after the code. Null optional
        /// values become empty fields. Numbers are written in the invariant culture: quantity with
        /// "F3", so 2.5 becomes "2.500", and price with "F2", so 1234.5 becomes "1234.50".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "3/{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}/{8}/{9}/{10}/{11}/{12}/{13}/{14}", OperationCode,
                PLU, Description, ExtendedDescription, Barcode, Quantity.ToString("F3", CultureInfo.InvariantCulture),
                UnitPrice.ToString("F2", CultureInfo.InvariantCulture), DepartmentCode, VatRate, CategoryCode, SalesType.HasValue?((int)SalesType).ToString() : "",
                GeneralFeeCategory.HasValue ? ((int)GeneralFeeCategory).ToString() : "",
                VatExemptionCategory, FeeOTCCategory, ExtendedVatRateCategory);
        }
    }
}
