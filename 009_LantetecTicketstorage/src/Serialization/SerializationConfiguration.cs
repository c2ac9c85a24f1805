using Newtonsoft.Json;

namespace Lantetec.Ticketstorage.Serialization
{
    internal class SerializationConfiguration
    {
        /// <summary>
        /// ! Warning ! The public JsonSerializerSettings are used for mapping properties of POS ticket references using JSON serialization / deserialization. Do not remove. Used for localization.
        /// </summary>
        public static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new PosTicketRoot.PosTicketObjectBinder()
        };
    }
}
