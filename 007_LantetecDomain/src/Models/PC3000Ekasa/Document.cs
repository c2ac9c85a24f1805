/*
 * Defines the document record read back in replies, along with small lookup bodies. Document keeps
 * its three dates as JSON strings behind JsonIgnore DateTime properties; these parse with an sk-SK
 * culture and format as day.month.year hours:minutes:seconds. vatRateSum maps its base amount to
 * the JSON name base, and each DocumentBy class carries the key used to find one document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class Document
    {
        public DocumentTypeType? type { get; set; }

        public string externalId { get; set; }

        public string invoiceId { get; set; }

        public Merchant merchant { get; set; }

        public string cashRegisterCode { get; set; }

        public decimal? amount { get; set; }

        [JsonProperty("issueDate")]
        public string sIssueDate { get; set; }
        [JsonIgnore]
        public DateTime issueDate
        {
            // Parsing a null or unreadable sIssueDate throws, so check the string before reading
            // issueDate. createDate and processDate behave the same way.
            get
            {
                var cultInfo = CultureInfo.CreateSpecificCulture("sk-SK");
                cultInfo.DateTimeFormat.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                return DateTime.Parse(this.sIssueDate, cultInfo);
            }
            set
            {
                this.sIssueDate = value.ToString("dd.MM.yyyy HH:mm:ss");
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

        [JsonProperty("processDate")]
        public string sProcessDate { get; set; }
        [JsonIgnore]
        public DateTime processDate
        {
            get
            {
                var cultInfo = CultureInfo.CreateSpecificCulture("sk-SK");
                cultInfo.DateTimeFormat.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                return DateTime.Parse(this.sProcessDate, cultInfo);
            }
            set
            {
                this.sProcessDate = value.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        public Customer customer { get; set; }

        public int? paragonId { get; set; }

        /// <summary>
        /// Nullable, like paragonId, so an absent number stays null rather than zero.
        /// </summary>
        public int? sequenceId { get; set; }

        public string uuid { get; set; }

        public string pkp { get; set; }

        public string okp { get; set; }

        public string qrCode { get; set; }

        /// <summary>
        /// Entries use DocumentItem, which declares no members and so holds no entry data here.
        /// </summary>
        public DocumentItem[] documentEntries { get; set; }

        public vatRateSum[] vatRateSums { get; set; }

        /// <summary>
        /// Keys each payment type by string to its amount.
        /// </summary>
        public Dictionary<string, decimal> paymentTypes { get; set; }

        public string header { get; set; }

        public string footer { get; set; }

        /// <summary>
        /// electronic is a flag, whereas electronicReceipt holds text.
        /// </summary>
        public bool electronic { get; set; }

        public string electronicReceipt { get; set; }
    }

    /// <summary>
    /// Declares no members, so entries carry no data through these models.
    /// </summary>
    public class DocumentItem
    {
    }

    public class vatRateSum
    {
        public string title { get; set; }

        /// <summary>
        /// Maps to the JSON field base; title, vat and sum keep their own names.
        /// </summary>
        [JsonProperty("base")]
        public decimal? baseSum { get; set; }

        public decimal? vat { get; set; }

        public decimal? sum { get; set; }
    }

    /// <summary>
    /// Lookup body keyed by the caller's externalId.
    /// </summary>
    public class DocumentByExternalId
    {
        public string externalId { get; set; }
    }

    public class DocumentByPKP
    {
        public string pkp { get; set; }
    }

    /// <summary>
    /// Locates a document by its sequence number together with a month and a year.
    /// </summary>
    public class DocumentBySequenceId
    {
        public int sequenceId { get; set; }

        public int month { get; set; }

        public int Year { get; set; }
    }

    public class DocumentByUUID
    {
        public string uuid { get; set; }
    }
}
