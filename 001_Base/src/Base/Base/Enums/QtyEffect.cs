/*
 * Quantity effect kinds, numbered 0 to 3, with Zero as the default.
 */
namespace Alvono.Base.Base.Enums
{
    public enum QtyEffect
    {
        Zero = 0, Negative = 1, Relative = 2, Absolute = 3
    }
}
