/*
 * Deserialized from the responses to the ACTIVE and FINISHED PUTs. FiskalyService returns the
 * finished one as receipt result data and reads LatestRevision from the ACTIVE one to pick the
 * next revision.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyTransaction
    {
        [JsonProperty("number")]
        public int Number { get; set; }

        [JsonProperty("time_start")]
        public int TimeStart { get; set; }

        [JsonProperty("time_end")]
        public int TimeEnd { get; set; }

        [JsonProperty("client_serial_number")]
        public string ClientSerialNumber { get; set; }

        [JsonProperty("tss_serial_number")]
        public string TssSerialNumber { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("qr_code_data")]
        public string QrCodeData { get; set; }

        [JsonProperty("revision")]
        public int Revision { get; set; }

        /// <summary>
        /// FinishTransactionAsync sends this value plus one as tx_revision, so 1 after the ACTIVE
        /// call leads to revision 2.
        /// </summary>
        [JsonProperty("latest_revision")]
        public int LatestRevision { get; set; }

        [JsonProperty("log")]
        public ActionHandlers.FiskalyResultLog Log { get; set; }

        [JsonProperty("signature")]
        public FiskalyResultSignature Signature { get; set; }
    }
}
