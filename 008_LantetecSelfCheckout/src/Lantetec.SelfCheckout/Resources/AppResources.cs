using System.Globalization;
using System.Resources;

namespace Lantetec.SelfCheckout.Resources
{
    /// <summary>The kiosk's texts (AppResources.resx, en; AppResources.nl.resx), read by the Localizer by this name.</summary>
    public class AppResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("Lantetec.SelfCheckout.Resources.AppResources", typeof(AppResources).Assembly);

        public static CultureInfo Culture { get; set; }
    }
}
