/*
 * ReadEftPosResult holds the EFTPOS settings read from the device, and ActiveTransactions holds
 * its four enabled-transaction flags. Both ToString methods list their public properties through
 * reflection. ToSetString turns the flags into the fixed-width string used when the settings are
 * written back.
 */
using System.Text;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// eftpos 的信息
    /// </summary>
    public class ReadEftPosResult
    {
        /// <summary>
        /// Eftpos是否开放
        /// </summary>
        public bool EftPosEnabled { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 协议版本
        /// </summary>
        public ProtocalVariant ProtocalVariant { get; set; }

        /// <summary>
        /// 等待应答时间
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// 主机卡BIN在不同位图中的索引（索引0 —主任位图中存储数据，索引1 — 第二位图中存储数据…等）
        /// </summary>
        public int MainBitmapIndex { get; set; }

        public int SecondBitmapIndex { get; set; }

        public int ThirdBitmapIndex { get; set; }

        public int FourthBitmapIndex { get; set; }

        public int FifthBitmapIndex { get; set; }

        public int SixthBitmapIndex { get; set; }

        /// <summary>
        /// Eftpos的终端编号
        /// </summary>
        public string EftPosTid { get; set; }

        /// <summary>
        /// 是否开启中间件
        /// </summary>
        public bool MiddlewareEnabled { get; set; }

        /// <summary>
        /// 中间件的ID
        /// </summary>
        public int MiddlewareAcqId { get; set; }

        /// <summary>
        /// 中间件的终端编号
        /// </summary>
        public string MiddlewareTid { get; set; }

        /// <summary>
        /// 已开放的交易类型
        /// </summary>
        public ActiveTransactions ActiveTransactions { get; set; }

        /// <summary>
        /// 是否开放11位询问POS的EcrID
        /// </summary>
        public DigitsEcrId EftPos11DigitsEcrId { get; set; }

        public UsageType UsageType { get; set; }

        /// <summary>
        /// 自定义数据(与支付服务器通讯使用)
        /// </summary>
        public CustomData CustomData { get; set; }

        public override string ToString()
        {
            StringBuilder stringBulder = new StringBuilder();

            // Each public property becomes one line in the form "Name：value" with a full-width
            // colon. Nested objects such as ActiveTransactions and CustomData are printed through
            // their own ToString, so the multi-line text of ActiveTransactions is embedded here.
            foreach (var item in this.GetType().GetProperties())
            {
                var key = item.Name;
                var value = item.GetValue(this, null);
                // Null properties, for example unset strings or CustomData, are printed as the
                // text "null" instead of throwing.
                var valueStr = value == null ? "null" : value.ToString();
                stringBulder.AppendLine(key + "：" + valueStr);
            }

            return stringBulder.ToString();
        }
    }

    /// <summary>
    /// 已激活的交易类型
    /// </summary>
    public class ActiveTransactions
    {
        /// <summary>
        /// 是否支持普通交易
        /// </summary>
        public bool Sale { get; set; }

        /// <summary>
        /// 是否支持分期
        /// </summary>
        public bool SaleInstallments { get; set; }

        /// <summary>
        /// 是否支持预授权
        /// </summary>
        public bool PreApproval { get; set; }

        /// <summary>
        /// 是否支持电子商务
        /// </summary>
        public bool MailOrder { get; set; }

        public override string ToString()
        {
            StringBuilder stringBulder = new StringBuilder();

            // This uses the same reflection listing as ReadEftPosResult, so each of the four flags
            // prints as, for example, "Sale：True".
            foreach (var item in this.GetType().GetProperties())
            {
                var key = item.Name;
                var value = item.GetValue(this, null);
                var valueStr = value == null ? "null" : value.ToString();
                stringBulder.AppendLine(key + "：" + valueStr);
            }

            return stringBulder.ToString();
        }

        /// <summary>
        /// 声称指令用字符串
        /// </summary>
        public string ToSetString()
        {
            // The result is always ten characters: one '1' or '0' per flag in the order Sale,
            // SaleInstallments, PreApproval, MailOrder, then six fixed zeros. With Sale and
            // PreApproval set, for example, it gives "1010000000".
            return $"{(Sale ? "1" : "0")}{(SaleInstallments ? "1" : "0")}{(PreApproval ? "1" : "0")}{(MailOrder ? "1" : "0")}000000";
        }
    }
}
