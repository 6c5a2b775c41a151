/*
 * EFT/POS command codes 0 to 6, from reading the settings to resending all.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum EftPosCommandType
    {
        ReadEftPosSetting=0,
        ProgramEftPos=1,
        CheckEftPosConnection=2,
        LockUnlockCancelEftPosTransaction=3,
        DeleteEftPos=4,
        SetEftPosForPol1155=5,
        ResendAll=6
    }
}
