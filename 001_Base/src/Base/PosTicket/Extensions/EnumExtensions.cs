/*
 * Turns PosAccessCodeEnum values into the decimal text of their integer value.
 */
using Alvono.Base.Base.Enums;

namespace Alvono.Base.Base.Extensions
{
    public static class EnumExtensions
    {
        public static string ToIntString(this PosAccessCodeEnum @this)
        {
            return ((int)@this).ToString();
        }

        public static string ToIntString(this PosAccessCodeEnum? @this)
        {
            // An empty nullable gives null, not empty text.
            if (!@this.HasValue)
                return null;

            return ((int)@this.Value).ToString();
        }
    }
}
