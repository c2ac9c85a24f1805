/*
 * Wraps a CultureInfo and renders it as display name, two-letter language code and text direction,
 * for example ending in "ar - RTL" for an Arabic culture; Culture must be set.
 */
using System.Globalization;

namespace Lantetec.Domain.Models
{
    public class CultureModel
    { 
        public CultureInfo Culture { get; set; }

        public override string ToString()
        {
            return Culture.DisplayName + " " + Culture.TwoLetterISOLanguageName + " - " +
                   (Culture.TextInfo.IsRightToLeft ? "RTL" : "LTR");
        }
    }
}
