/*
 * Options display modes, with No at 0 as the default for an unset value.
 */
namespace Alvono.Base.Base.Enums
{
    public enum OptionsModeEnum
    {
        No = 0,
        ShowAsPayments = 1,
        ShowSelection = 2
    }
}
