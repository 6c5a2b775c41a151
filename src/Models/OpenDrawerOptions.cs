/*
 * Drawer and paper-cut options numbered 1 to 4, with no zero member.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum  OpenDrawerOptions
    {
        OpenDrawer=1,
        PaperCut=2,
        CutAfterEftPosPayment=3,
        NoCut=4
    }
}
