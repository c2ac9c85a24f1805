/*
 * Plain data classes whose lower-case, snake_case property names line up one-to-one with JSON
 * field names, so they can be serialized and deserialized without mapping attributes. They cover
 * TSS and client lists with their envelope fields, a short transaction request, and the signed
 * transaction response. The request nests as state and client_id, then schema, standard_v1,
 * receipt, and finally the VAT and payment amount lists. FiskalyResult pairs a success flag with a
 * transaction object. FisklayResponseError holds an error message. None of the classes contain
 * behaviour.
 */
using System.Collections.Generic;


namespace Lantetec.Domain.Services
{
    public class TssLink
    {
        public string rel { get; set; }
        public string href { get; set; }
        public string method { get; set; }
        public string title { get; set; }
        public string description { get; set; }
    }

    public class TssResponse
    {
        /// <summary>
        /// Items of the page; the envelope fields beside it are copied as received.
        /// </summary>
        public List<TssDto> data { get; set; }
        public int count { get; set; }
        public string _type { get; set; }
        public string _env { get; set; }
        public string _version { get; set; }
    }

    public class ClientDto
    {
        public string serial_number { get; set; }
        /// <summary>
        /// Times are held as int, so the JSON values must fit in a 32-bit integer to deserialize.
        /// </summary>
        public int time_creation { get; set; }
        public int time_update { get; set; }
        public string tss_id { get; set; }
        public Dictionary<string, string> metadata { get; set; }
        public string _id { get; set; }
        public string _type { get; set; }
        public string _env { get; set; }
        public string _version { get; set; }
    }

    public class ClientResponse
    {
        public List<ClientDto> data { get; set; }
        public int count { get; set; }
        public string _type { get; set; }
        public string _env { get; set; }
        public string _version { get; set; }
    }

    /// <summary>
    /// The receipt sits three levels deep (schema, standard_v1, receipt), so every level must be
    /// set for the receipt to be serialized.
    /// </summary>
    public class TxRequestShort
    {
        public string state { get; set; }
        public string client_id { get; set; }
        public Schema schema { get; set; }
    }

    public class Schema
    {
        public SchemaStandardV1 standard_v1 { get; set; }
    }

    public class SchemaStandardV1
    {
        public Receipt receipt { get; set; }
    }

    public class Receipt
    {
        public string receipt_type { get; set; }
        /// <summary>
        /// Both lists start empty, so callers can Add to them straight away; a JSON null for either
        /// field still replaces them with null.
        /// </summary>
        public List<VatRateAmount> amounts_per_vat_rate { get; set; } = new List<VatRateAmount>();
        public List<PaymentTypeAmount> amounts_per_payment_type { get; set; } = new List<PaymentTypeAmount>();
    }

    public class VatRateAmount
    {
        public string vat_rate { get; set; }
        /// <summary>
        /// Amounts and rates are strings, so their number format is fixed by whoever fills them,
        /// not by the serializer.
        /// </summary>
        public string amount { get; set; }
    }

    public class PaymentTypeAmount
    {
        public string payment_type { get; set; }
        public string amount { get; set; }
        public string currency_code { get; set; }
    }

    public class FiskalyTxResponseShort
    {
        public int number { get; set; }
        public int time_start { get; set; }
        public int time_end { get; set; }
        public string client_serial_number { get; set; }
        public string certificate_serial { get; set; }
        public string state { get; set; }
        public string client_id { get; set; }
        public string qr_code_data { get; set; }
        public int revision { get; set; }
        public int latest_revision { get; set; }
        public FiskalyResultLog log { get; set; }
        public FiskalyResultSignature signature { get; set; }
    }

    public class FiskalyResultSignature
    {
        public string value { get; set; }
        public string algorithm { get; set; }
        public int counter { get; set; }
        public string public_key { get; set; }
    }

    public class FiskalyResultLog
    {
        public string operation { get; set; }
        public int timestamp { get; set; }
        public string timestamp_format { get; set; }
    }

    /// <summary>
    /// Success is a plain flag beside Data; nothing here ties the two together, so Data may be set
    /// or unset whatever Success says.
    /// </summary>
    public class FiskalyResult
    {
        public bool Success { get; set; }
        public Fiskaly.FiskalyTransaction Data { get; set; }
    }

    public class FisklayResponseError
    {
        public string message { get; set; }
    }

}
