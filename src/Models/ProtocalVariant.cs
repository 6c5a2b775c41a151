/*
 * Protocol variants 1 and 2; ToReadEftPosResult parses field 7 into this type.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum ProtocalVariant
    {
        Variant1=1,Variant2=2
    }
}
