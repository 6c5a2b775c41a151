namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// Writes the "b" command with the four VAT rates A to D.
    /// </summary>
    public class SetVatRate
    {
        public float VatA { get; set; }

        public float VatB { get; set; }

        public float VatC { get; set; }

        public float VatD { get; set; }

        public int? VatExemptionCategory { get; set; }

        public override string ToString()
        {
            // Rates use '.' decimals whatever the culture. An unset exemption category is sent as
            // an empty last field.
            return System.FormattableString.Invariant($"b/{VatA}/{VatB}/{VatC}/{VatD}/{VatExemptionCategory?.ToString()??""}");
        }
    }
}
