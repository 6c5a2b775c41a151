using System.Globalization;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 设置参数指令的入参
    /// </summary>
    public class SetParameters
    {
        /// <summary>
        /// 在x报时打印部门报表
        /// </summary>
        public bool? PrintDepartmentsOnXReport { get; set; }

        /// <summary>
        /// 在Z报告中打印部门报表
        /// </summary>
        public bool? PrintDepartmentsOnZReport { get; set; }

        /// <summary>
        /// 在Z报告中打印产品别报表
        /// </summary>
        public bool? PrintCategoriesOnZReport { get; set; }

        /// <summary>
        /// 在发票或商品小票结尾打印总数量
        /// </summary>
        public bool? PrintTotalQuantityOnReceiptEnd { get; set; }

        /// <summary>
        /// 在发票或商品小票打印增值税统计
        /// </summary>
        public bool? PrintVatAnalysisOnReceiptEnd { get; set; }

        /// <summary>
        /// 自动打开钱箱
        /// </summary>
        public bool? DrawerOpen { get; set; }

        /// <summary>
        /// 在开启钱箱后打开蜂鸣器
        /// </summary>
        public bool? BuzzerOnDrawerOpen { get; set; }

        /// <summary>
        /// 	在发票开始打印完整的日期时间
        /// </summary>
        public bool? PrintFullDateTime { get; set; }

        /// <summary>
        /// 发票结束后切割纸张
        /// </summary>
        public bool? EnableCutter { get; set; }

        /// <summary>
        /// 6.8	Enable full cut
        /// </summary>
        public bool? EnableFullCut { get; set; }

        /// <summary>
        /// 6.9	Get DM amount per VAT category. If this parameter is disabled, the daily report reports only the total
        /// </summary>
        public bool? GetDMAmountPerVatCategory { get; set; }


        /// <summary>
        /// 装置ID（机器号）
        /// </summary>
        public int? EcrIdIn_the_Store { get; set; }

        /// <summary>
        /// 单价上限
        /// </summary>
        public decimal? MaxUnitPrice { get; set; }

        /// <summary>
        /// 最大销售数量
        /// </summary>
        public decimal? MaxSaleQuantity { get; set; }

        /// <summary>
        /// 最大交易额
        /// </summary>
        public decimal? MaxTotalAmount { get; set; }

        /// <summary>
        /// 最大日销售额
        /// </summary>
        public decimal? MaxDailySaleAmount { get; set; }

        /// <summary>
        /// 启用店员数量
        /// </summary>
        public int? ActiveClerks { get; set; }

        /// <summary>
        /// 在日报中打印店员报告
        /// </summary>
        public PrintClerkMachineOptions? PrintClerkMachine { get; set; }

        /// <summary>
        /// Inserted into the command as it is, as are OwnerTin and ClerkDescription.
        /// </summary>
        public string EcrDescription { get; set; } = "";

        /// <summary>
        /// 店主税号
        /// </summary>
        public string OwnerTin { get; set; } = "";

        /// <summary>
        /// 钱箱设置，在支付完成后还是收据开启时打开钱箱
        /// </summary>
        public DrawerOpenOptions? OpenDrawer { get; set; }

        /// <summary>
        /// 打印亮度
        /// </summary>
        public int? IntensityOfPrinter { get; set; }

        /// <summary>
        /// 串口1的模式
        /// </summary>
        public int? SerialPort1Type { get; set; }

        /// <summary>
        /// 串口2的模式
        /// </summary>
        public int? SerialPort2Type { get; set; }

        /// <summary>
        /// 串口1 波特率
        /// </summary>
        public int? BaudRateSP1 { get; set; }

        /// <summary>
        /// 串口2 波特率
        /// </summary>
        public int? BaudRateSP2 { get; set; }

        /// <summary>
        /// 协议型号
        /// </summary>
        public int? ProtocalLines { get; set; }

        /// <summary>
        /// 协议等待超  时时间
        /// </summary>
        public int? ProtocolTimeOut { get; set; }

        /// <summary>
        /// 活跃店员ID
        /// </summary>
        public int? CurrentClerkIndex { get; set; }

        /// <summary>
        /// 店员名称(最长20字符)
        /// </summary>
        public string ClerkDescription { get; set; } = "";

        /// <summary>
        /// 公司的税种枚举
        /// </summary>
        public int? CompanyType { get; set; }

        /// <summary>
        /// 重新启动机器的Z号
        /// </summary>
        public int? RestartDeviceZNubmer { get; set; }

        /// <summary>
        /// 税种枚举
        /// </summary>
        public FeeCategory? FeeCategory { get; set; }

        /// <summary>
        /// 运行Z报告时取消未结单据
        /// </summary>
        public bool? CancelOpenTokensAndProceedZ { get; set; }

        /// <summary>
        /// 运行Z日报时将总销售打印为账单
        /// </summary>
        public bool? PrintCopyOfDailyInvoicesOnZ { get; set; }

        /// <summary>
        /// 关闭台台的收据将关闭自动打印
        /// </summary>
        public bool? PrintCloseTableInvoice { get; set; }

        /// <summary>
        /// 关闭餐桌后是否打印会计订单证明
        /// </summary>
        public bool? PrintTemporaryTableReceiptsForRestaurant { get; set; }

        /// <summary>
        /// Builds the "S" device-parameter command. Field positions are fixed, and unset values
        /// become empty fields between slashes so later fields stay in place.
        /// </summary>
        public override string ToString()
        {
            // The first field is the flag string from Filed1. The order after it is: ECR id,
            // description, the four limits, clerks, clerk print option, owner TIN, drawer option,
            // printer intensity, two port types, two baud rates, protocol lines and timeout,
            // current clerk, clerk name, company type, restart Z, fee category and four flags. A
            // null CompanyType is also sent as empty.
            return $"S/" +
                $"{Filed1()}" +
                $"/{ (EcrIdIn_the_Store.HasValue ? EcrIdIn_the_Store.Value.ToString() : "") }" +
                $"/{EcrDescription}/{(MaxUnitPrice.HasValue?MaxUnitPrice.Value.ToString(CultureInfo.InvariantCulture):"")}/" +
                $"{(MaxSaleQuantity.HasValue ? MaxSaleQuantity.Value.ToString(CultureInfo.InvariantCulture) : "")}/" +
                $"{(MaxTotalAmount.HasValue ? MaxTotalAmount.Value.ToString(CultureInfo.InvariantCulture) : "")}/{(MaxDailySaleAmount.HasValue ? MaxDailySaleAmount.Value.ToString(CultureInfo.InvariantCulture) : "")}" +
                $"/{(ActiveClerks.HasValue ? ActiveClerks.ToString() : "")}" +
                $"/{(PrintClerkMachine.HasValue ? ((int)PrintClerkMachine.Value).ToString() : "")}" +
                $"/{OwnerTin}/{ (OpenDrawer.HasValue ? ((int)OpenDrawer.Value).ToString() : "") }/{ (IntensityOfPrinter.HasValue ? IntensityOfPrinter.ToString() :"") }/" +
                $"{ (SerialPort1Type.HasValue ? SerialPort1Type.ToString() : "") }/" +
                $"{ (SerialPort2Type.HasValue ? SerialPort2Type.ToString() : "") }/{ (BaudRateSP1.HasValue ? BaudRateSP1.ToString() : "")}/{ (BaudRateSP2.HasValue ? BaudRateSP2.ToString() : "")}" +
                $"/{ (ProtocalLines.HasValue?ProtocalLines.ToString():"") }" +
                $"/{ (ProtocolTimeOut.HasValue ? (ProtocolTimeOut).ToString() : "")}/" +
                $"{(CurrentClerkIndex.HasValue ? (CurrentClerkIndex).ToString() : "")}" +
                $"/{ ClerkDescription }/{CompanyType}" +
                $"/{ (RestartDeviceZNubmer.HasValue ? RestartDeviceZNubmer.ToString() : "") }" +
                $"/{(FeeCategory.HasValue ? ((int)FeeCategory.Value).ToString() : "")}" +
                $"/{(CancelOpenTokensAndProceedZ.HasValue ? (CancelOpenTokensAndProceedZ.Value?"1":"0") : "")}" +
                $"/{(PrintCopyOfDailyInvoicesOnZ.HasValue ? (PrintCopyOfDailyInvoicesOnZ.Value ? "1" : "0") : "")}" +
                $"/{(PrintCloseTableInvoice.HasValue ? (PrintCloseTableInvoice.Value ? "1" : "0") : "")}" +
                $"/{(PrintTemporaryTableReceiptsForRestaurant.HasValue ? (PrintTemporaryTableReceiptsForRestaurant.Value ? "1" : "0") : "")}";
        }

        /// <summary>
        /// Each flag adds one character, '1' or '0'. There is no separator between flags, so an
        /// unset flag before a set one is sent as '0' to keep the later flags in place, and the
        /// unset flags after the last set one are left off.
        /// </summary>
        public string Filed1()
        {
            // The flags appear in property order, from departments on the X report through to DM
            // amount per VAT category.
            return ($"{(PrintDepartmentsOnXReport.HasValue?(PrintDepartmentsOnXReport.Value?"1":"0"):" ") }" +
                $"{(PrintDepartmentsOnZReport.HasValue ? (PrintDepartmentsOnZReport.Value ? "1" : "0") : " ")}" +
                $"{(PrintCategoriesOnZReport.HasValue ? (PrintCategoriesOnZReport.Value ? "1" : "0") : " ")}" +
                $"{(PrintTotalQuantityOnReceiptEnd.HasValue ? (PrintTotalQuantityOnReceiptEnd.Value ? "1" : "0") : " ")}" +
                $"{(PrintVatAnalysisOnReceiptEnd.HasValue ? (PrintVatAnalysisOnReceiptEnd.Value ? "1" : "0") : " ")}" +
                $"{(DrawerOpen.HasValue ? (DrawerOpen.Value ? "1" : "0") : " ")}" +
                $"{(BuzzerOnDrawerOpen.HasValue ? (BuzzerOnDrawerOpen.Value ? "1" : "0") : " ")}" +
                $"{(PrintFullDateTime.HasValue ? (PrintFullDateTime.Value ? "1" : "0") : " ")}" +
                $"{(EnableCutter.HasValue ? (EnableCutter.Value ? "1" : "0") : " ")}" +
                $"{(EnableFullCut.HasValue ? (EnableFullCut.Value ? "1" : "0") : " ")}" +
                $"{(GetDMAmountPerVatCategory.HasValue ? (GetDMAmountPerVatCategory.Value ? "1" : "0") : " ")}").TrimEnd().Replace(' ', '0');
        }
    }
}
