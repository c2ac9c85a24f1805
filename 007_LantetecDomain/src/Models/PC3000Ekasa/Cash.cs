/*
 * Models a cash record as JSON. Plain fields map directly, while each date is kept as a string
 * under its JSON name and wrapped by a JsonIgnore DateTime property that parses and formats that
 * string. Reading a date parses with a freshly created sk-SK culture, and writing one formats it
 * as day.month.year hours:minutes:seconds.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class Cash
    {
        public int? sequenceid { get; set; }

        public Merchant merchant { get; set; }

        public string cashRegisterCode { get; set; }

        public decimal amount { get; set; }

        [JsonProperty("issueDate")]
        public string sIssuedate { get; set; }
        [JsonIgnore]
        public DateTime issueDate
        {
            // Each read builds a new culture and calls DateTime.Parse. A null sIssuedate throws
            // ArgumentNullException, and text the culture cannot read throws FormatException.
            get
            {
                var cultInfo = CultureInfo.CreateSpecificCulture("sk-SK");
                cultInfo.DateTimeFormat.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                return DateTime.Parse(this.sIssuedate, cultInfo);
            }
            // Setting overwrites the JSON string, so serialisation sees the new value. createDate
            // and processDate below follow the same pattern.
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

        public string uuid { get; set; }

        public string pkp { get; set; }

        public string okp { get; set; }

        public DocumentTypeType documentType { get; set; }
    }
}
