/*
 * Piggy settings: the FreeText column holding the token, a URL and an enabled flag.
 */
using Alvono.Base.Base.Enums;

namespace QuabeZo.Shared.Models
{
    public class PiggyConfiguration
    {
        public FreeTextDefinitionColumnIndex TokenFreeTextColumnIndex { get; set; }

        public string Url { get; set; }

        public bool Enabled { get; set; }
    }
}
