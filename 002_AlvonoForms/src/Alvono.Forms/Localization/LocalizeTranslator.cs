/*
 * Looks translations up in a .resx resource by key, using one process-wide culture and resource
 * manager. Constructing a Localizer sets the language and registers the instance as Default, which
 * TranslateExtension reads. Because ResourceManager and CultureInfo are static, the last
 * constructor run or SetLanguage call decides the culture for every caller. Keys without a
 * translation come back marked with a trailing asterisk.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Alvono.Forms.Localization
{
    public class Localizer : ILocalizer
    {
        public static ILocalizer Default;

        private readonly string resourceId;

        private readonly Assembly assembly;

        public Localizer(string resourceId, Assembly assembly, string defaultLanguageCode)
        {
            this.resourceId = resourceId;
            this.assembly = assembly;

            SetLanguage(defaultLanguageCode);

            Default = this;
        }

        public static string GetDefaultLanguageName()
        {
            // Only the three listed culture names are kept; any other current culture falls back
            // to en-US.
            if (CultureInfo.CurrentCulture.Name == "sk-SK" ||
                CultureInfo.CurrentCulture.Name == "en-US" ||
                CultureInfo.CurrentCulture.Name == "nl-NL")
            {
                return CultureInfo.CurrentCulture.Name;
            }

            return "en-US";
        }

        public static ResourceManager ResourceManager { get; set; }

        public static CultureInfo CultureInfo { get; private set; }

        public void SetLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                language = GetDefaultLanguageName();
            }

            CultureInfo = new CultureInfo(language);
            // Also changes the current thread's culture, which affects number and date formatting
            // and culture-sensitive calls such as ToLower on that thread.
            Thread.CurrentThread.CurrentCulture = CultureInfo;

            // IgnoreCase lets keys match whatever their letter case.
            ResourceManager = new ResourceManager(resourceId, assembly) { IgnoreCase = true };
        }

        public string Translate(string toTranslate)
        {
            return Localize(toTranslate);
        }

        public string Translate(string toTranslate, params object[] args)
        {
            // Args fill the placeholders of the translated text; for a missing key the key plus
            // asterisk is formatted instead.
            return string.Format(Translate(toTranslate), args);
        }

        public static string Localize(string toTranslate)
        {
            try
            {
                if (string.IsNullOrEmpty(toTranslate))
                {
                    return "";
                }

                var result = ResourceManager?.GetString(toTranslate, CultureInfo);

                if (string.IsNullOrEmpty(result))
                {
                    // Marks untranslated keys visibly, so a missing "Save" shows as "Save*"; this
                    // also happens before any Localizer is built, while ResourceManager is null.
                    result = toTranslate + "*";
                }

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
