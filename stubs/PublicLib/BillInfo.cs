// Stand-in for PublicLib, an assembly of the point-of-sale program that uses GreekEcrs.
// It holds only the members that GreekEcrs calls.
using System;
using System.Data;

namespace PublicLib
{
    /// <summary>
    /// A bill: its goods table, its payment and its customer.
    /// </summary>
    public class BillInfo
    {
        public enum Payways
        {
            Hotovost,
            Karta,
            HotovostKarta,
            Bank,
            Gnomio,
            Naxtoi,
            ExpressPos,
            ExpressPos2,
            ExpressIris
        }

        public class FirmClient
        {
            /// <summary>
            /// The customer's VAT number; empty for a plain receipt.
            /// </summary>
            public string FirmICDPH { get; set; } = "";
        }

        private readonly DataTable goods = new DataTable("Goods");

        public BillInfo(setting setting)
        {
            goods.Columns.Add("Id", typeof(int));
            goods.Columns.Add("Doklad", typeof(string));
            goods.Columns.Add("Barcode", typeof(string));
            goods.Columns.Add("Nazov", typeof(string));
            goods.Columns.Add("Mnozstvo", typeof(double));
            goods.Columns.Add("cena", typeof(decimal));
            goods.Columns.Add("pcena", typeof(decimal));
            goods.Columns.Add("povcena", typeof(decimal));
            goods.Columns.Add("Cenapozlava", typeof(decimal));
            goods.Columns.Add("Suma", typeof(decimal));
            goods.Columns.Add("DPH", typeof(decimal));
            goods.Columns.Add("DPHType", typeof(int));
            goods.Columns.Add("primaryPackage", typeof(bool));
        }

        public DateTime CreatedTime { get; set; } = DateTime.Now;

        /// <summary>
        /// The table's name, "12-Terrace" for table 12.
        /// </summary>
        public string NickName { get; set; } = "";

        /// <summary>
        /// The EFTPOS terminal, written "id=7;".
        /// </summary>
        public string PosId { get; set; } = "";

        public Payways Payway { get; set; }

        /// <summary>
        /// The amount received.
        /// </summary>
        public decimal Prijem { get; set; }

        /// <summary>
        /// The cash part of a split payment.
        /// </summary>
        public decimal Hotovost { get; set; }

        public bool IsTakeAway { get; set; }

        public bool isWipe { get; set; }

        public int TotalDokladNumber { get; set; }

        public FirmClient ThisFirmClient { get; set; } = new FirmClient();

        /// <summary>
        /// The bill's goods table, the same instance on every call.
        /// </summary>
        public DataTable get_GoodsListForStore(bool isWipe)
        {
            return goods;
        }

        public decimal get_Billsuma(bool isWipe)
        {
            decimal sum = 0;
            foreach (DataRow row in goods.Rows)
            {
                sum += ToDecimal(row["Suma"]);
            }
            return sum;
        }

        public void FillTovarWithRow(ref Tovar tovar, DataRow row)
        {
            tovar.barcode = row["barcode"].ToString();
            tovar.nazov = row["nazov"].ToString();
            tovar.mnozstvo = Convert.ToDouble(row["mnozstvo"]);
            tovar.cena = ToDecimal(row["cena"]);
            tovar.cenapozlava = ToDecimal(row["cenapozlava"]);
            tovar.povcena = ToDecimal(row["povcena"]);
            tovar.DPHType = Convert.ToInt32(row["DPHType"]);
        }

        private static decimal ToDecimal(object value)
        {
            return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }
    }
}
