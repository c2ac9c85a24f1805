/*
 * Reads a JSON array into a List<PosTicketObject> by first deserializing it as a list of plain
 * objects and then casting each element; writing is not supported.
 */
using Alvono.Base.PosTicket.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lantetec.Ticketstorage.Serialization
{
    internal class PosTicketObjectsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<PosTicketObject>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var items = serializer.Deserialize<List<object>>(reader);
            // A null JSON value yields null. An element that is not a PosTicketObject makes the
            // cast throw InvalidCastException.
            return items?.ConvertAll(item => (PosTicketObject)item);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
