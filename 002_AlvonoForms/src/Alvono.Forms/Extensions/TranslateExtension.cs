/*
 * XAML markup extension that translates its Text through a localizer, by default the shared
 * Localizer.Default, then puts the currency symbol in place of any {currency} placeholder.
 */
using Alvono.Base.Common.Enums;
using Alvono.Forms.Localization;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Extensions
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public TranslateExtension()
        {
            // Default is read when the extension is created, so a Localizer must be built first;
            // otherwise Text passes through untranslated.
            this.Localizer = Localization.Localizer.Default;
        }
        
        public TranslateExtension(
            ILocalizer localizer)
        {
            this.Localizer = localizer;
        }

        public ILocalizer Localizer { get; private set; }

        public string Text { get; set; }

        public bool UpperCase { get; set; }
        
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;
            
            var translatedText = Localizer?.Translate(Text) ?? Text;

            if (translatedText.Contains("{currency}"))
            {
                // Replace covers every occurrence, so "{currency} 5 / {currency} 10" gets the
                // symbol twice.
                translatedText = translatedText.Replace("{currency}", GlobalConstants.CurrencySymbol);
            }

            return translatedText;
        }
    }
}
