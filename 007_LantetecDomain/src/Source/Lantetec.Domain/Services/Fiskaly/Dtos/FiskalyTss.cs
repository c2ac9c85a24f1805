/*
 * Newtonsoft.Json shapes for Fiskaly TSS data: FiskalyTss maps the snake_case and
 * underscore-prefixed fields of one TSS object to properties, and FiskalyTssList wraps a list
 * response whose data array holds FiskalyTss items beside count and environment fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyTss
    {
        [JsonProperty("certificate")]
        public string Certificate { get; set; }

        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; }

        [JsonProperty("public_key")]
        public string PublicKey { get; set; }

        [JsonProperty("signature_algorithm")]
        public string SignatureAlgorithm { get; set; }

        [JsonProperty("signature_timestamp_format")]
        public string SignatureTimestampFormat { get; set; }

        [JsonProperty("transaction_data_encoding")]
        public string TransactionDataEncoding { get; set; }

        [JsonProperty("max_number_registered_clients")]
        public int MaxNumberRegisteredClients { get; set; }

        [JsonProperty("max_number_active_transactions")]
        public int MaxNumberActiveTransactions { get; set; }

        /// <summary>
        /// This is kept as one string, not as a list.
        /// </summary>
        [JsonProperty("supported_update_variants")]
        public string SupportedUpdateVariants { get; set; }

        /// <summary>
        /// Metadata values are typed as strings, one entry per JSON key.
        /// </summary>
        [JsonProperty("metadata")]
        public Dictionary<string, string> Metadata { get; set; }

        /// <summary>
        /// The _id value must be a GUID string, or deserialization fails.
        /// </summary>
        [JsonProperty("_id")]
        public Guid Id { get; set; }

        [JsonProperty("_type")]
        public string Type { get; set; }

        [JsonProperty("_env")]
        public string Env { get; set; }

        [JsonProperty("_version")]
        public string Version { get; set; }

        /// <summary>
        /// This is held as an int, so the creation time stays the raw number from the JSON.
        /// </summary>
        [JsonProperty("time_creation")]
        public int TimeCreation { get; set; }

        [JsonProperty("admin_puk")]
        public string AdminPuk { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }
    }

    public class FiskalyTssList
    {
        [JsonProperty("data")]
        public List<FiskalyTss> Data { get; set; }

        /// <summary>
        /// Count is read from the response rather than computed from Data, so the two are separate
        /// values.
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("_type")]
        public string Type { get; set; }

        [JsonProperty("_env")]
        public string Env { get; set; }

        [JsonProperty("_version")]
        public string Version { get; set; }
    }
}
