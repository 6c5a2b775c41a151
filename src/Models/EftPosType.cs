/*
 * EFT/POS mode: 0 disabled, 1 local, 2 middleware.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum EftPosType
    {
        DisableEftPos = 0, LocalEftPos = 1, MiddleWareEftPos = 2
    }
}
