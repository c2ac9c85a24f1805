/*
 * String key-value store for ticket data. Its values live in a protected dictionary that is still
 * serialized, and callers reach them only through Get, Set, Contains and copies.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Alvono.Base.PosTicket.Base
{
    public class PosTicketAttributes
    {
        /// <summary>
        /// JsonProperty makes Json.NET serialize this non-public member, so the attributes survive
        /// a JSON round trip.
        /// </summary>
        [JsonProperty]
        protected Dictionary<string, string> _data { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value; use Contains
        /// to tell them apart.
        /// </summary>
        public string Get(string key)
        {
            if (!_data.ContainsKey(key))
            {
                return null;
            }
            return _data[key];
        }

        /// <summary>
        /// Adds a new key or overwrites the value of an existing one.
        /// </summary>
        public void Set(string key, string value)
        {
            _data[key] = value;
        }

        public bool Contains(string key)
        {
            return _data.ContainsKey(key);
        }

        /// <summary>
        /// Returns a new dictionary, so changes made to it do not reach these attributes.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            return _data.ToDictionary(d => d.Key, d => d.Value);
        }

        /// <summary>
        /// Copies each entry through Set; a null dictionary throws.
        /// </summary>
        public static PosTicketAttributes FromDictionary(Dictionary<string, string> dictionary)
        {
            var attributes = new PosTicketAttributes();
            foreach (var key in dictionary.Keys)
            {
                attributes.Set(key, dictionary[key]);
            }

            return attributes;
        }
    }
}
