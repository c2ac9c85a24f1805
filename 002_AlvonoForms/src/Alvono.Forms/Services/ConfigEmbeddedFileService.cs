/*
 * Deserializes a JSON document read once from a stream in the constructor, exposing it as a
 * TConfigFile instance.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// File App Config embedded as local Resource
    /// </summary>
    /// <typeparam name="TConfigFile"></typeparam>
    public class ConfigEmbeddedFileService<TConfigFile>
    {
        public ConfigEmbeddedFileService(Stream stream)
        {
            try
            {
                // A null stream leaves ConfigFile at default(TConfigFile), which is null for
                // reference types.
                if (stream != null)
                {
                    // Disposing the StreamReader also closes the stream passed in.
                    using (var reader = new StreamReader(stream))
                    {
                        var fileContent = reader.ReadToEnd();
                        ConfigFile = JsonConvert.DeserializeObject<TConfigFile>(fileContent);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Get-only, so it is set only by the constructor.
        /// </summary>
        public TConfigFile ConfigFile { get; }
    }
}
