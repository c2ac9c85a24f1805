/*
 * Holds a TSS record as a flat data object whose properties keep their lower-case, underscore
 * names, so a serializer that matches names can fill them without attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lantetec.Domain.Services
{
    public class TssDto
    {
        public string description { get; set; }
        public string state { get; set; }
        public Dictionary<string, string> metadata { get; set; }
        /// <summary>
        /// The three time_ fields are plain int values with no conversion, so any date handling is
        /// left to callers.
        /// </summary>
        public int time_creation { get; set; }
        public int time_init { get; set; }
        public int time_disable { get; set; }
        public string certificate { get; set; }
        public string certificate_serial { get; set; }
        public string public_key { get; set; }
        public int signature_counter { get; set; }
        public string signature_algorithm { get; set; }
        public string signature_timestamp_format { get; set; }
        public int transaction_counter { get; set; }
        public string transaction_data_encoding { get; set; }
        public string _id { get; set; }
        public string _type { get; set; }
        public TssLink[] _links { get; set; }
        public string _env { get; set; }
        public string _version { get; set; }
    }
}
