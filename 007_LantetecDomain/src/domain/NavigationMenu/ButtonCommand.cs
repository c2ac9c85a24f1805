/*
 * Navigation button commands numbered 0 to 5, with Back as the default zero.
 */
namespace Lantetec.Domain.NavigationMenu;

public enum ButtonCommand
{
    Back = 0,
    App = 1,
    Menu = 2,
    Item = 3,
    Barcode = 4,
    AltItemId = 5
}
