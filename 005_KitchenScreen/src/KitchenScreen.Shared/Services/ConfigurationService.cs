/*
 * Holds the app's single KitchenScreenConfig, stored as JSON under the "config" key of
 * SecureStorage. Config is null until Init finishes. When storage holds no value, the embedded
 * KitchenScreen.config.json resource supplies the defaults. SaveAsync writes the whole object
 * back, and ClearAsync removes it.
 */
using Alvono.Forms.Services;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace KitchenScreen.Services
{
    public class ConfigurationService : IConfigurationService
    {
        public KitchenScreenConfig Config { get; private set; }

        public async Task Init()
        {
            await LoadConfig();
        }

        private async Task LoadConfig()
        {
            var str = await SecureStorage.GetAsync("config");

            if (str != null)
            {
                Config = JsonConvert.DeserializeObject<KitchenScreenConfig>(str);
            }

            // Also covers stored text that deserializes to null, such as the JSON literal null.
            if (Config == null)
            {
                ConfigEmbeddedFileService<KitchenScreenConfig> jsonFileLoader = new ConfigEmbeddedFileService<KitchenScreenConfig>(GetManifestResourceStream("KitchenScreen.config.json"));
                Config = jsonFileLoader.ConfigFile;
            }
        }

        public async Task SaveAsync()
        {
            var str = JsonConvert.SerializeObject(Config);
            await SecureStorage.SetAsync("config", str);
        }

        private Stream GetManifestResourceStream(string embeddedFileName)
        {
            return GetType().GetTypeInfo().Assembly.GetManifestResourceStream(embeddedFileName);
        }

        public Task ClearAsync()
        {
            SecureStorage.Remove("config");
            // Config stays null until Init runs again, so any caller that reads Config members
            // fails in between.
            Config = null;
            return Task.CompletedTask;
        }

        public IKitchenApiService GetKitchenApiService(IDependencyResolver dependencyResolver)
        {
            // Both implementations come from the container's collection. The choice depends on
            // Config.UseCloud, and First throws if the chosen type is not registered.
            var kitchenApiServices = dependencyResolver.ResolveAll<IKitchenApiService>();

            if (Config.UseCloud)
                return kitchenApiServices.First(x => x is CloudApiService);

            return kitchenApiServices.First(x => x is LocalServerApiService);
        }

    }
}
