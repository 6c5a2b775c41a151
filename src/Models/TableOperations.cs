using System.Globalization;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// Builds the "&amp;" restaurant table command. The number after "&amp;" selects the operation,
    /// and the rest is positional fields.
    /// </summary>
    public class TableOperations
    {
        /// <summary>
        /// 0 = 开桌
        ///     a）首先，Table 字段中指定了申请打开的桌子的编号（索引）（有效范围：0至999）。Payment 字段中包含开桌的金额（默认合计 0.00）。后续的其他
        ///     字段未启用。检查当前餐桌是否已打开或餐桌编号是否不可用以外，ECR无法验证和验证任何内容。如果桌台编号（索引）已被占用或为0到999范围之外，[Result] 将返回错误。
        /// 1 = 正常关掉（ECR连接服务器付款）。Table字段用于验证申请关闭的桌子的编号（索引）是否真实，如果桌子为空，则返回错误。预付金额字段未使用，可能包含先前使用的先前值或不包含任何内容。Document Type 字段指指定的文档的事先知道Type [文档类型]，例如 12 (Sales).
        /// 3 = 关闭桌子（ECR通过eftpos关闭信用卡付款）
        /// 4 = 开始检查/转让交易，将账单从一个位置转移到另一个位置（ECR会记忆指定的过桌号，并可以帮助将账单从一个位置转移到另一个位置）。
        /// 5 = 开始退货交易（ECR会记住退货的餐桌，并可以帮助退货和冲走账单行）。
        /// 10 = 打开餐桌报告（从指定的第一个餐桌到指定的最后一个餐桌的定制范围）（请注意：没有限制第一张餐桌的编号必须小于或等于最后一张餐桌）。也就是说，如果顺序是反向的，例如从置顶到置底，则此只需更改相应的数值，反之亦然：从置底到置顶。
        /// 11 = 阅读开放台,在读取前必须先进行方法 10，如果设备中已打开1-20张桌子，则此方法返回已挑选出一个特定的打开桌子请求，并根据请求的类型，订单中返回关联的行或有关其状态的信息，如果请求是但没有行）。然后可以运行方法 4（转提交） 或方法 5（返回餐桌行项目）、方法 3（关闭餐桌）。
        /// 12 = 检查关闭餐台申请挂起状态
        /// 13 = 读取打开餐台的状态，订单编号和总金额
        /// 14 = 以现金方式关闭所有打开的餐桌，捕获总量。方法可用于OPS和直连模式。如果不可用，则返回错误
        /// 15 = 取消选择打开的表，方法可用于 OPS 和直连模式。如果不可用，则返回错误
        /// </summary>
        public TableOperationType CommandType { get; set; }

        /// <summary>
        /// 餐桌的索引（范围为0 - 999）
        /// </summary>
        public int TableIndex { get; set; }

        /// <summary>
        /// 文档类型
        /// </summary>
        public DocumentType DocumentType { get; set; }

        /// <summary>
        /// 支付类型
        /// </summary>
        public PaymentType PaymentIndex { get; set; } = PaymentType.Cash;

        /// <summary>
        /// 客户税号
        /// </summary>
        public string CustomerTin { get; set; } = "";

        /// <summary>
        /// 发票类型
        /// </summary>
        public InvoiceType InvoiceType { get; set; } = InvoiceType.ServicesInvoice;

        /// <summary>
        /// 发票编号
        /// </summary>
        public int InvocieNumber { get; set; }

        /// <summary>
        /// 发票系列
        /// </summary>
        public string InvoiceSeries { get; set; } = "";

        /// <summary>
        /// 支付
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 支付的描述
        /// </summary>
        public string PaymentDescription { get; set; } = "";

        /// <summary>
        /// Eftpos机的ID
        /// </summary>
        public int EftPosId { get; set; }

        /// <summary>
        /// eftpos的交易类型
        /// </summary>
        public EftPosTransactionType? EftPosTransactionType { get; set; }

        /// <summary>
        /// 进行信用卡退款的原始交易的文件代码 (0 -999)
        /// </summary>
        public int DocCode { get; set; }

        /// <summary>
        /// 直连模式下无卡支付的Eftpos打印的流水号Uid;Base64UrlEftPopsReply
        /// </summary>
        public string Uid { get; set; } = "";

        /// <summary>
        /// Sent as the last populated field of the final-close command, after Uid.
        /// </summary>
        public string Base64Url { get; set; } = "";

        /// <summary>
        /// 检查指令的目的地桌台Id
        /// </summary>
        public int DestinationTableIndex { get; set; }

        /// <summary>
        /// 检查指令的类型
        /// </summary>
        public TransferType TransferType { get; set; }

        /// <summary>
        /// 回复Id和订单编号
        /// </summary>
        public int ReplyIdsAndOrderNumbers { get; set; } = 1;

        /// <summary>
        /// 退货指令，退货的订单编号
        /// </summary>
        public int OrderNumberForReturning { get; set; }

        /// <summary>
        /// 退货指令，退货类型
        /// </summary>
        public ReturnType? ReturnType { get; set; }

        /// <summary>
        /// 退货指令，退回打印的打印机区域
        /// </summary>
        public int IdofLineToTransfer { get; set; }

        /// <summary>
        /// 退货指令，退货指令执行完成后，将其余退货行的开始点设置为指定的行ID，如果行在开始点之前（ID较小），则不打印它
        /// </summary>
        public int IdOfLinesTobeReturned { get; set; }

        /// <summary>
        /// 读取餐台的范围终点
        /// </summary>
        public int ReportEndTableIndex { get; set; }

        /// <summary>
        /// 读取的最后一个餐台
        /// </summary>
        public int LastTableIndexToRead { get; set; } = 999;

        /// <summary>
        /// 读取餐台的读取类型
        /// </summary>
        public ReportType ReportType { get; set; }

        /// <summary>
        /// Include data of open tables
        /// </summary>
        public ReadType ReadType { get; set; }

        /// <summary>
        /// In case of table closure payment by Eftpos, it indicates the position of the combination 
        ///  discount featured in the payment method for the desired total (Index 0 indicates the first 
        ///  record, if the register does not have this feature, it simply ignores the command). In this way, 
        ///  the purchase made by using a combination of multiple ways of payments can be carried out by 
        ///  executing the Table Operation Command repeatedly.
        /// </summary>
        public int IndexOfDiscountOnTabletotal { get; set; }

        /// <summary>
        /// In the case of a group purchase, when it is required to make the transfer or 
        /// return itemized per segment in a single time then the ID identifying the purchase 
        /// is indicated, otherwise this flag should have the value 1 when RStatus = 0 or 2 
        /// when RStatus = 1
        /// </summary>
        public int ReplyIdForEachLine { get; set; }

        /// <summary>
        /// Every operation fills its own fields and pads the rest with empty fields, so the device
        /// always reads parameters at fixed positions.
        /// </summary>
        public override string ToString()
        {
            // An operation not listed below produces an empty string.
            switch (CommandType)
            {
                case TableOperationType.OpenTable:
                    return $"&/0/{TableIndex}/////////////////";
                case TableOperationType.StartClosureProcedure:
                    return $"&/1/{TableIndex}//{(int)DocumentType}///////////////";
                // Zero or default values for invoice number, amount and EftPosId are sent as empty
                // fields, not "0". DocCode is always sent, even when it is 0. The amount uses
                // invariant "F2", so 1234.5 becomes "1234.50".
                case TableOperationType.FinalClose:
                    return $"&/3/{TableIndex}//{(int)DocumentType}" +
                        $"/{(int)PaymentIndex}/{CustomerTin}/{(int)InvoiceType}///{(InvocieNumber == 0 ? "" : InvocieNumber.ToString())}" +
                        $"/{InvoiceSeries}/" +
                        $"{(Amount == default(decimal) ? "" : Amount.ToString("F2", CultureInfo.InvariantCulture))}" +
                        $"/{PaymentDescription}/{(EftPosId == 0 ? "" : EftPosId.ToString())}/{(EftPosTransactionType.HasValue ? ((int)EftPosTransactionType.Value).ToString() : "")}/{DocCode}/{Uid}/{Base64Url}/";
                // The transfer sends the source table, the destination table, the transfer type
                // and the reply flag, which defaults to 1.
                case TableOperationType.StartTransferTransactions:
                    return $"&/4/{TableIndex}/{DestinationTableIndex}/{(int)TransferType}/{ReplyIdsAndOrderNumbers}//////////////";
                // A zero order number or line id is sent as an empty field. An unset return type
                // is also empty.
                case TableOperationType.StartAReturnTransaction:
                    return $"&/5/{TableIndex}/{(OrderNumberForReturning == 0 ? "" : OrderNumberForReturning.ToString())}/{(ReturnType.HasValue ? ((int)ReturnType.Value).ToString() : "")}/{(IdOfLinesTobeReturned == 0 ? "" : IdOfLinesTobeReturned.ToString())}//////////////";
                // The range runs from TableIndex to ReportEndTableIndex.
                case TableOperationType.ReportOpenTables:
                    return $"&/10/{TableIndex}/{ReportEndTableIndex}/{(int)ReportType}///////////////";
                // ReadType comes before ReportType here, with the third field left empty.
                case TableOperationType.ReadOpenTableOrder:
                    return $"&/11/{TableIndex}//{(int)ReadType}/{(int)ReportType}//////////////";
                case TableOperationType.CheckIfTableClosureCompleted:
                    return $"&/12/{TableIndex}/////////////////";
                case TableOperationType.ReadOpenTableStatusOrderNumberAndTotal:
                    return $"&/13/{TableIndex}/////////////////";
                // Operations 14 and 15 always send table 0 and ignore TableIndex.
                case TableOperationType.CloseAllOpenTablesWithCash:
                    return $"&/14/0/////////////////";
                case TableOperationType.UnselectOpenTable:
                    return $"&/15/0/////////////////";
            }
            return "";
        }
    }
}
