/*
 * Finds a country-specific bitmap among this assembly's embedded resources and returns its bytes,
 * or null when none matches. The list of .bmp resource names is built on the first call and kept
 * in _images for the life of the instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Images
{
    public class ImageLoaderService : IImageLoaderService
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Cached .bmp resource names; null until the first GetImage call.
        /// </summary>
        private List<string> _images;

        public ImageLoaderService(ILogService logService)
        {
            _logService = logService;
        }

        public byte[] GetImage(string imageName, string countryISOCode)
        {
            byte[] bytes = null;
            _logService.Debug<ImageLoaderService>("Looking for image " + imageName + ", " + countryISOCode);
            // A name without a dot gets ".bmp", so "logo" becomes "logo.bmp"; a name with another
            // extension can never match, because only .bmp resources are cached.
            if (!imageName.Contains('.'))
            {
                imageName = string.Concat(imageName, ".bmp");
            }


            var resourceName = this.GetType().Assembly.GetManifestResourceNames();
            if (_images == null)
            {
                //For performance.
                 _images = resourceName
                     .Where(x => x.EndsWith(".bmp"))
                     .ToList();
            }

            // Matching is by suffix with the ISO code upper-cased: ("logo", "nl") looks for a name
            // ending in "NL.logo.bmp", and the first such name wins.
            var possibleImage = _images.FirstOrDefault(x => x.EndsWith(countryISOCode.ToUpperInvariant() + "." + imageName));

            if (possibleImage != null)
            {
                _logService.Debug<ImageLoaderService>("Image found: "+ possibleImage);
                Stream input = this.GetType().Assembly.GetManifestResourceStream(possibleImage);
                if (input != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        input.CopyTo(memoryStream);
                        bytes = memoryStream.ToArray();
                    }
                }
                else
                {
                    _logService.Debug<ImageLoaderService>(
                        "Image (GetManifestResourceStream) " + imageName + ", countryISOCode: " + countryISOCode +
                        " not found.");
                }
            }
            else
            {
                _logService.Debug<ImageLoaderService>(
                    "Image (GetManifestResourceNames) " + imageName + ", countryISOCode: " + countryISOCode +
                    " not found.");
            }

            return bytes;
        }
    }
}
