/*
 * Extension that deserializes a JSON string to T with the shared SerializationConfiguration
 * settings.
 */
using Newtonsoft.Json;

namespace Lantetec.Ticketstorage.Serialization
{
    internal static class TicketStorageSerialization
    {
        public static T Deserialize<T>(this string value)
        {
            return JsonConvert.DeserializeObject<T>(value, SerializationConfiguration.JsonSerializerSettings);
        }
    }
}
