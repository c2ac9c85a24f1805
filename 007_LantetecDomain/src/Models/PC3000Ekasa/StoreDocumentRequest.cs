/*
 * Request body for storing a document, carrying its header, footer, type, amount, entries,
 * customer, payments and printer. paragonDate is kept as a JSON string behind a JsonIgnore
 * DateTime property.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class StoreDocumentRequest
    {
        public string header { get; set; }

        public string footer { get; set; }

        public string type { get; set; }

        public decimal amount { get; set; }

        public DocumentReceiptItem[] documentEntries { get; set; }

        public string externalId { get; set; }

        public string invoiceId { get; set; }

        public Customer customer { get; set; }

        [JsonProperty("paragonDate")]
        public string sParagonDate { get; set; }
        [JsonIgnore]
        public DateTime paragonDate
        {
            // Parses with a new sk-SK culture, so a null sParagonDate throws. The setter writes
            // day.month.year hours:minutes:seconds text.
            get
            {
                var cultInfo = CultureInfo.CreateSpecificCulture("sk-SK");
                cultInfo.DateTimeFormat.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                return DateTime.Parse(this.sParagonDate, cultInfo);
            }
            set
            {
                this.sParagonDate = value.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        /// <summary>
        /// Keys each payment type by string to its amount.
        /// </summary>
        public Dictionary<string, decimal> payments { get; set; }

        public Printer printer { get; set; }

        public bool electronicReceipt { get; set; }
    }
}
