/*
 * Builds serialization contracts in which any member named Objects is marked ignored, so
 * Newtonsoft.Json neither writes nor reads it; every other member keeps its default contract.
 */
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace Lantetec.Ticketstorage.Serialization
{
    internal class PosTicketContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (member.Name == "Objects")
            {
                property.Ignored = true;
            }
            return property;
        }
    }
}
