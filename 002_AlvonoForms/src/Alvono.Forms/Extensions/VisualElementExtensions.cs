/*
 * Plays a tap effect on a visual element: it shrinks and dims it, then restores full size and
 * opacity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Alvono.Forms.Extensions
{
    public static class VisualElementExtensions
    {
        public static async Task PressedAnimation(this VisualElement element, uint downLength = 55, uint upLength = 10,
            double scale = 0.95, double fade = 0.8)
        {
            Task scaleTask = element.ScaleTo(scale, downLength, Easing.Linear);
            Task opacityTask = element.FadeTo(fade, downLength, Easing.CubicOut);
            // Scale and fade run together and both must finish before the release phase starts;
            // with the defaults the press takes 55 ms and the release 10 ms.
            await Task.WhenAll(new List<Task>() {scaleTask, opacityTask});

            scaleTask = element.ScaleTo(1, upLength, Easing.Linear);
            opacityTask = element.FadeTo(1, upLength, Easing.CubicIn);
            await Task.WhenAll(new List<Task>() {scaleTask, opacityTask});
        }
    }
}
