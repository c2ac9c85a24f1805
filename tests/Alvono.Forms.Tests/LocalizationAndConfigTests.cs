/*
 * Checks the localizer and the embedded-config reader against resources built into the test
 * assembly: translating in two cultures, with argument formatting and a marked fallback for
 * unknown keys, and reading a JSON resource into a small settings class.
 */
using System.Collections.Generic;
using Alvono.Forms.Extensions;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using Xunit;

namespace Alvono.Forms.Tests
{
    public class LocalizationAndConfigTests
    {
        [Fact]
        public void Localizer_translates_in_the_chosen_language()
        {
            var localizer = new Localizer("Alvono.Forms.Tests.Data.AppResources", typeof(LocalizationAndConfigTests).Assembly, "en-US");
            Assert.Equal("Cancel", localizer.Translate("Cancel"));
            Assert.Equal("3 items in basket", localizer.Translate("ItemsInBasket", 3));
            // A key with no entry comes back as the key itself with an asterisk appended.
            Assert.Equal("Unknown*", localizer.Translate("Unknown"));

            localizer.SetLanguage("nl-NL");
            Assert.Equal("Annuleren", localizer.Translate("Cancel"));
            // The markup extension has no service provider and no localizer handed to it, yet it
            // answers in nl-NL, so the language set above is not kept on this instance alone.
            Assert.Equal("Annuleren", new TranslateExtension { Text = "Cancel" }.ProvideValue(null));
            Assert.Equal("3 artikelen in mand", localizer.Translate("ItemsInBasket", 3));
        }

        class Config
        {
            public string ServerUrl { get; set; }
            public string Environment { get; set; }
            public List<string> Languages { get; set; }
        }

        [Fact]
        public void Config_is_read_from_an_embedded_file()
        {
            // The resource name is the namespace followed by the folder and the file name.
            var stream = typeof(LocalizationAndConfigTests).Assembly.GetManifestResourceStream("Alvono.Forms.Tests.Data.config.json");
            var config = new ConfigEmbeddedFileService<Config>(stream).ConfigFile;
            Assert.Equal("http://127.0.0.1:5080/api", config.ServerUrl);
            Assert.Equal(new[] { "en-US", "nl-NL" }, config.Languages);
        }
    }
}
