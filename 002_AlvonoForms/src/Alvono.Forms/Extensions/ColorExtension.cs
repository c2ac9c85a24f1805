/*
 * Formats a Xamarin.Forms Color as an #AARRGGBB hex string, alpha first.
 */
using Xamarin.Forms;

namespace Alvono.Forms.Extensions
{
    public static class ColorExtension
    {
        public static string ToHexString(this Color color)
        {
            // The cast truncates: a channel of 0.5 gives 127.5, so 127, written 7F.
            int red = (int)(color.R * 255);
            int green = (int)(color.G * 255);
            int blue = (int)(color.B * 255);
            int alpha = (int)(color.A * 255);
            string hex = $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";

            return hex;
        }
    }
}
