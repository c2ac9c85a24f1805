/*
 * Loads the country list from a JSON resource embedded in this assembly and deserializes it
 * through the private Root wrapper, whose Countries property receives the array.
 */
using System; 
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Lantetec.Domain.Models;
using Newtonsoft.Json;

namespace Lantetec.Domain.Services
{
    public class CountryService
    {   
        public async Task<IEnumerable<Country>> GetCountriesAsync()
        {
            var assembly = this.GetType().GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("Lantetec.Domain.countries.json");
            using (var reader = new System.IO.StreamReader(stream))
            {
                string jsonCountries = await reader.ReadToEndAsync();
                // The JSON needs a top-level Countries member, because the method returns
                // Root.Countries exactly as it was deserialized.
                Root root = JsonConvert.DeserializeObject<Root>(jsonCountries);  
                return root.Countries;
            }
        }

        private class Root
        {
            public IEnumerable<Country> Countries { get; set; }
        }
    }
}
