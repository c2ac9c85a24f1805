/*
 * Holds solution-wide settings that Json.NET deserializes from the embedded
 * {namespace}.configuration.json, and ties the brand to the theme provider.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Services;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Configuration
{
    public class SolutionConfig
    {
        public BrandEnum Brand
        {
            get
            {
                //A ticketing POS always uses theme 3
                return IsTicketingPOS ? BrandEnum.Lordatix : _brand;
            }
            set
            {
                _brand = value;
            }
        }

        public bool IsTicketingPOS { get; set; }

        /// <summary>
        /// This is evaluated through the Brand getter, so a ticketing POS is judged by its fixed
        /// brand rather than the stored one.
        /// </summary>
        public bool Default => Brand == BrandEnum.Selvenix || Brand == BrandEnum.ZalraRio || Brand == BrandEnum.Altazo;
        public bool Lordatix => IsTicketingPOS;

        public bool Lanmerio => Brand == BrandEnum.Lanmerio;

        private BrandEnum _brand;

        /// <summary>
        /// A ticketing POS blocks until the theme switches to its fixed brand and keeps its stored
        /// brand value; any other POS copies the provider's current brand.
        /// </summary>
        public void LoadBrand(IThemeProvider themeProvider)
        {
            //is a ticketing pos
            if (this.IsTicketingPOS)
            {
                themeProvider.ChangeThemeAsync(BrandEnum.Lordatix).Wait();
            }
            else
            {
                this.Brand = themeProvider.Brand;
            }
            
        }
        public static async Task<SolutionConfig> LoadConfigAsync(string assemblyNamespace, Assembly assembly)
        {
            string file = $"{assemblyNamespace}.configuration.json";

            Stream fileStream = assembly.GetManifestResourceStream(file);
            string content = await new StreamReader(fileStream).ReadToEndAsync();
            var configuration = JsonConvert.DeserializeObject<SolutionConfig>(content);
            return configuration;
        }

    }
}
