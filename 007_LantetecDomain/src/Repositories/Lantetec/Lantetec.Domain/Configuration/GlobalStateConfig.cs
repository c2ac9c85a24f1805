/*
 * Builds a dictionary of default configuration values from JSON files embedded in the given
 * assembly. On construction it blocks until the solution config and the base
 * Environments.config.json are loaded, and it stores each public property of the deserialized
 * TConfig under its property name. A later call with an environment name overlays the matching
 * environment file: non-null simple values replace the stored ones, and non-null object values are
 * copied property by property into the stored object. GetDefaultValue then reads from that
 * dictionary, falling back to the caller's default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Alvono.Forms.Services;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Configuration
{
    public class GlobalStateConfig<TConfig> : IGlobalStateConfig
    {
        public TConfig Config { get; private set; }
        public string AppNamespace { get; }
        public Assembly Assembly { get; }

        public SolutionConfig SolutionConfig => _solutionConfig;
        private Dictionary<string, object> DefaultValues { get; set; } = new Dictionary<string, object>();

        private SolutionConfig _solutionConfig;

        public GlobalStateConfig(string appNamespace, Assembly assembly)
        {
            this.AppNamespace = appNamespace;
            this.Assembly = assembly;
            // Wait blocks the constructor on the async load, so any exception surfaces wrapped in
            // an AggregateException.
            this.LoadConfigurationAsync().Wait();
        }

        public Stream GetManifestResourceStream(string embeddedFileName)
        {
            return this.Assembly.GetManifestResourceStream(embeddedFileName);
        }

        /// <summary>
        /// Returns the stored value cast to T, or defaultValue when the key is absent; a stored
        /// value of another type makes the cast throw.
        /// </summary>
        public T GetDefaultValue<T>(string keyName, T defaultValue = default(T))
        {
            if (this.DefaultValues.ContainsKey(keyName))
            {
                defaultValue = (T) DefaultValues[keyName];
            }

            return defaultValue;
        }

        //Load the project Configuration
        public async Task LoadConfigurationAsync()
        {
            try
            {
                //Solution Config
                _solutionConfig = await SolutionConfig.LoadConfigAsync(this.AppNamespace, Assembly);

                //Configuration
                var configFileService = new ConfigEmbeddedFileService<TConfig>(GetManifestResourceStream($"{this.AppNamespace}.Environments.config.json"));
                var genericConfig = configFileService.ConfigFile;
                // Property names become the keys. Dictionary.Add throws for a key that is already
                // present, so this load can run only once per instance.
                foreach (var property in genericConfig.GetType().GetProperties())
                {
                    this.DefaultValues.Add(property.Name, property.GetValue(genericConfig, null));
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        //This method must be called after the environment has been set
        public void ReplaceDefaultValuesFromEnvironmentConfig(string environment)
        {
            // The resource name is built from the environment, e.g. "Test" reads
            // {AppNamespace}.Environments.Test.json.
            var configFileService = new ConfigEmbeddedFileService<TConfig>(GetManifestResourceStream($"{this.AppNamespace}.Environments.{environment}.json"));
            var environmentConfigFile = configFileService.ConfigFile;

            if (environmentConfigFile != null)
            {
                foreach (var property in environmentConfigFile.GetType().GetProperties())
                {
                    var value = property.GetValue(environmentConfigFile, null);
                    // Null values in the environment file leave the base default untouched.
                    if (value != null)
                    {
                        if (property.PropertyType.IsPrimitive ||
                            property.PropertyType == typeof(decimal) ||
                            property.PropertyType == typeof(string) ||
                            property.PropertyType == typeof(Nullable<decimal>) ||
                            property.PropertyType == typeof(Nullable<bool>) ||
                            property.PropertyType == typeof(Nullable<byte>) ||
                            property.PropertyType == typeof(Nullable<sbyte>) ||
                            property.PropertyType == typeof(Nullable<short>) ||
                            property.PropertyType == typeof(Nullable<ushort>) ||
                            property.PropertyType == typeof(Nullable<int>) ||
                            property.PropertyType == typeof(Nullable<uint>) ||
                            property.PropertyType == typeof(Nullable<long>) ||
                            property.PropertyType == typeof(Nullable<ulong>) ||
                            property.PropertyType == typeof(Nullable<nint>) ||
                            property.PropertyType == typeof(Nullable<nuint>) ||
                            property.PropertyType == typeof(Nullable<char>) ||
                            property.PropertyType == typeof(Nullable<double>) ||
                            property.PropertyType == typeof(Nullable<float>)
                        )
                        {
                            // Simple types and their nullable forms replace the stored value
                            // outright.
                            DefaultValues[property.Name] = value;
                        }
                        else
                        {
                            //is a class / object 

                            SetProperties(DefaultValues[property.Name], value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies each non-null source property onto the same-named target property in place.
        /// Because of this, the object already held in DefaultValues, and any caller holding it,
        /// sees the new values. Target properties that cannot be written are left unchanged.
        /// </summary>
        private void SetProperties(object targetObject, object sourceObject)
        {
            Type type = targetObject.GetType();
            foreach (var property in sourceObject.GetType().GetProperties())
            {
                var value = property.GetValue(sourceObject, null);
                if (value != null)
                {
                    PropertyInfo targetProperty = type.GetProperty(property.Name);
                    if (targetProperty.CanWrite)
                    {
                        targetProperty.SetValue(targetObject, value);
                    }
                }
            }
        }
    }
}
