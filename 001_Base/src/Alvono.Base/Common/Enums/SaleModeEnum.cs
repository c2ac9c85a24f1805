/*
 * Sale entry modes: menu, numeric input or tags; Menu (0) is the default.
 */
namespace Alvono.Base.Common.Enums
{
    public enum SaleModeEnum
    {
        Menu = 0,
        NumericInput = 1,
        Tags = 2
    }
}
