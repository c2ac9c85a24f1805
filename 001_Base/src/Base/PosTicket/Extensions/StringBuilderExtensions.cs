/*
 * Appends count line terminators to a StringBuilder, nothing when count is zero or negative, and
 * returns the same builder for chaining.
 */
using System.Text;

namespace Alvono.Base.Base.Extensions
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendLines(this StringBuilder @this, int count)
        {
            for (int i = 0; i < count; i++)
            {
                @this.AppendLine();
            }
            return @this;
        }
    }
}
