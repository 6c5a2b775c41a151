/*
 * Custom-data mode; ToReadEftPosResult uses SendAlwaysM0 when the field is absent.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum CustomData
    {
        SendAlwaysM0 = 0,
        SendMcard_MIRIS = 1
    }
}
