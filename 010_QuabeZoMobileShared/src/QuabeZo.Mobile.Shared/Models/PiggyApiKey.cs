/*
 * Reads an API key from the FreeTextN property that the configuration names, using reflection.
 */
using System.Linq;
using System.Reflection;

namespace QuabeZo.Shared.Models
{
    public static class PiggyApiKey
    {
        public static string GetPiggyApiKey<T>(T instance, PiggyConfiguration configuration)
        {
            if(configuration == null)
            {
                return null;
            }

            // An index value of 3 selects the public property FreeText3 on T, and a missing
            // property yields null.
            return (string)typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                             .Where(x => x.Name.Equals(string.Format("FreeText{0}", (int)configuration.TokenFreeTextColumnIndex))).FirstOrDefault()?.GetValue(instance);
        }
    }
}
