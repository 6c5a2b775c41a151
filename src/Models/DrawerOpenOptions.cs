/*
 * Drawer selection codes 0 to 2; ToSetParameters casts field 13 to this type.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum DrawerOpenOptions
    {
        OpenDrawer1 = 0, OpenDrawer2 = 1, OpenBothDrawers = 2
    }
}
