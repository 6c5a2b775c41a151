// Stand-in for PublicLib, an assembly of the point-of-sale program that uses GreekEcrs.
// It holds only the members that GreekEcrs calls.
namespace PublicLib
{
    /// <summary>
    /// One goods line of a bill.
    /// </summary>
    public class Tovar
    {
        public string barcode = "";
        public string nazov = "";
        public double mnozstvo;
        public decimal cena;
        public decimal cenapozlava;
        public decimal povcena;
        public int DPHType;

        public Tovar(bool empty)
        {
        }
    }
}
