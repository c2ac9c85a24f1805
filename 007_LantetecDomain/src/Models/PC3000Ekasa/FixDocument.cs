/*
 * Correction body naming an invoice and its entries, with an optional useLastMerchant flag. Its
 * issue and create dates are JSON strings wrapped by JsonIgnore DateTime properties.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class FixDocument
    {
        public string invoiceId { get; set; }

        [JsonProperty("issueDate")]
        public string sIssuedate { get; set; }
        [JsonIgnore]
        public DateTime issueDate
        {
            // Reading parses with a new sk-SK culture and throws on a null or unreadable string.
            // Writing stores day.month.year hours:minutes:seconds text, and createDate works the
            // same way.
            get
            {
                var cultInfo = CultureInfo.CreateSpecificCulture("sk-SK");
                cultInfo.DateTimeFormat.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                return DateTime.Parse(this.sIssuedate, cultInfo);
            }
            set
            {
                this.sIssuedate = value.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        [JsonProperty("createDate")]
        public string sCreateDate { get; set; }
        [JsonIgnore]
        public DateTime createDate
        {
            get
            {
                var cultInfo = CultureInfo.CreateSpecificCulture("sk-SK");
                cultInfo.DateTimeFormat.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                return DateTime.Parse(this.sCreateDate, cultInfo);
            }
            set
            {
                this.sCreateDate = value.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        public bool? useLastMerchant { get; set; }

        public DocumentItem[] documentEntries { get; set; }
    }
}
