/*
 * Maps the JSON bodies onto plain classes through Newtonsoft attributes: each JsonProperty string
 * is the wire name, so property names can change but those strings must match the API. Only
 * FiskalyErrorResponse has logic, turning any error body, JSON or not, into something printable.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lantetec.Domain.Services.Fiskaly
{
    // The bodies FiskalyService sends to and reads from the Fiskaly SIGN DE cloud API, named as TssDto and FiskaltSeRequestShort name their fields.
    public class FiskalyAuthentication
    {
        /// <summary>
        /// Both values are written as given; with default Newtonsoft settings a null key goes out
        /// as JSON null, not left out.
        /// </summary>
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }

        [JsonProperty("api_secret")]
        public string ApiSecret { get; set; }
    }

    public class FiskalyJwtToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    public class FiskalyAdmin
    {
        [JsonProperty("admin_puk")]
        public string AdminPuk { get; set; }

        [JsonProperty("new_admin_pin")]
        public string NewAdminPin { get; set; }
    }

    public class FiskalyAdminPin
    {
        [JsonProperty("admin_pin")]
        public string AdminPin { get; set; }
    }

    public class FiskalyTssBody
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Left null, metadata is serialized as a null field rather than omitted.
        /// </summary>
        [JsonProperty("metadata")]
        public Dictionary<string, string> MetaData { get; set; }
    }

    public class FiskalyClientBody
    {
        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; }

        [JsonProperty("metadata")]
        public Dictionary<string, string> MetaData { get; set; }
    }

    public class FiskalyClient
    {
        /// <summary>
        /// Maps the underscore-prefixed _id field of a client record.
        /// </summary>
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; }

        [JsonProperty("metadata")]
        public Dictionary<string, string> Metadata { get; set; }
    }

    public class FiskalyClientList
    {
        [JsonProperty("data")]
        public List<FiskalyClient> Data { get; set; }
    }

    public class FiskalyFinishTransactionBody
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("schema")]
        public FiskalySchema Schema { get; set; }
    }

    public class FiskalyReceipt
    {
        [JsonProperty("receipt_type")]
        public string ReceiptType { get; set; }

        /// <summary>
        /// Both lists start empty, so a receipt built without amounts serializes them as [] instead
        /// of null.
        /// </summary>
        [JsonProperty("amounts_per_vat_rate")]
        public List<FiskalyVatRateAmount> AmountsPerVatRate { get; set; } = new List<FiskalyVatRateAmount>();

        [JsonProperty("amounts_per_payment_type")]
        public List<FiskalyPaymentTypeAmount> AmountsPerPaymentType { get; set; } = new List<FiskalyPaymentTypeAmount>();
    }

    public class FiskalyPaymentTypeAmount
    {
        [JsonProperty("payment_type")]
        public string PaymentType { get; set; }

        /// <summary>
        /// Amount is text, not a number, so the sender chooses its exact format, for example
        /// "12.50".
        /// </summary>
        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("currency_code")]
        public string CurrencyCode { get; set; }
    }

    public class FiskalyErrorResponse
    {
        [JsonProperty("status_code")]
        public int StatusCode { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        public static FiskalyErrorResponse FromString(string content)
        {
            try
            {
                // JSON null or an empty body makes the deserializer return null; the ?? keeps the
                // result non-null, with every field empty.
                return JsonConvert.DeserializeObject<FiskalyErrorResponse>(content) ?? new FiskalyErrorResponse();
            }
            catch (JsonException)
            {
                // Text that is not JSON, such as an HTML error page, is kept whole as Message, and
                // StatusCode stays 0.
                return new FiskalyErrorResponse { Message = content };
            }
        }

        public override string ToString()
        {
            // Example: a non-JSON body "Bad gateway" prints as "0 : Bad gateway", since StatusCode
            // is 0 and Code is null.
            return $"{StatusCode} {Code}: {Message}";
        }
    }
}
