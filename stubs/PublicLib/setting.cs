// Stand-in for PublicLib, an assembly of the point-of-sale program that uses GreekEcrs.
// It holds only the members that GreekEcrs calls.
namespace PublicLib
{
    /// <summary>
    /// The point-of-sale program's settings that the register code reads.
    /// </summary>
    public class setting
    {
        /// <summary>
        /// "ICSMicro" or "AlgoBoxIII" for GreekEcrs.Receipt.
        /// </summary>
        public string FiscalPrinterType { get; set; } = "";

        /// <summary>
        /// The register's address: the command file's path for ICS Micro III / AlgoBox III,
        /// "host" or "host:port" for the Citizen III.
        /// </summary>
        public string VarosTMAddress { get; set; } = "";

        public string Footer { get; set; } = "";

        /// <summary>
        /// The VAT rate of each DPHType; DPHType 1 is DPH[0].
        /// </summary>
        public decimal[] DPH { get; set; } = new decimal[0];

        public bool ShowBarcode { get; set; }

        public bool ShowDiscountInReceipt { get; set; }
    }
}
