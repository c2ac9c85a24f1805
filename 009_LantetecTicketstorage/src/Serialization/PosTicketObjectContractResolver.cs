/*
 * Builds serialization contracts that attach PosTicketObjectsConverter to every property whose
 * declared type is exactly List<PosTicketObject>, leaving all other properties with default
 * handling.
 */
using Alvono.Base.PosTicket.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using Lantetec.Ticketstorage.Serialization;

namespace Lantetec.Ticketstorage.Serialization
{
    internal class PosTicketObjectContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);
            // A fresh converter is created for each property; it keeps no state.
            var converter = new PosTicketObjectsConverter();
            if (prop.PropertyType != null && converter.CanConvert(prop.PropertyType))
            {
                prop.Converter = converter;
            }
            return prop;
        }
    }
}
