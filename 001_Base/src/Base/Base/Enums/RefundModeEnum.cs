/*
 * Refund modes run from NotAllowed at 0 through OnlyFull to Partial at 2.
 */
namespace Alvono.Base.Base.Enums
{
    public enum RefundModeEnum
    {
        NotAllowed = 0, OnlyFull = 1, Partial = 2
    }
}
