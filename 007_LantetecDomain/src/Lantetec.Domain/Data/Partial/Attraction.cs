/*
 * SQLite-mapped attraction row keyed by AttractionId, whose string identifier is that id's decimal
 * text; its ticket-info list is marked ignored, so it is not stored as a column.
 */
using System.Collections.Generic;
using Lantetec.Domain.Data.Common;
using SQLite;

namespace Lantetec.Domain.Data.Partial
{
    public class Attraction : BaseEntity
    {
        [PrimaryKey]
        public int AttractionId { get; set; }

        public int AttractionNumber { get; set; }

        public string AttractionCode { get; set; }

        public string AttractionName { get; set; }

        [Ignore]
        public virtual List<ItemTicketInfo> ItemTicketInfos { get; set; }

        public override string GetIdAsString()
        {
            return this.AttractionId.ToString();
        }
    }
}
