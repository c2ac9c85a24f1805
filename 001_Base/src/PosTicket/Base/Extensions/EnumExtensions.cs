/*
 * Turns an access code into its numeric value as text; the nullable overload returns null when no
 * value is given.
 */
using Alvono.Base.Base.Enums;
namespace Alvono.Base.Extensions
{
    public static class EnumExtensions
    {
        public static string ToIntString(this PosAccessCodeEnum @this)
        {
            return ((int)@this).ToString();
        }

        public static string ToIntString(this PosAccessCodeEnum? @this)
        {
            return @this == null ? null : ((int)@this).ToString();
        }
    }
}
