/*
 * Usage type codes; ToReadEftPosResult uses POL1098 when field 21 is absent.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum UsageType
    {
        POL1155=0,
        POL1098=1
    }
}
