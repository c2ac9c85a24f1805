/*
 * SQLite entity that holds the ticket printing details for one item, keyed by ItemId, and converts
 * itself into the sale model's SaleItemTicketInfo.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VeltaZa.Common.Models.VeltaZa.Enums;
using SQLite;
using Alvono.SaleModel;
using Lantetec.Domain.Data.Common;

namespace Lantetec.Domain.Data.Partial
{
    public class ItemTicketInfo : BaseEntity
    {
        [PrimaryKey]
        public long ItemId { get; set; }

        /// <summary>
        /// Navigation properties are marked Ignore, so SQLite stores only the ids and not the
        /// related rows.
        /// </summary>
        [Ignore]
        public virtual Item Item { get; set; }

        public string Memo { get; set; }

        public PrintTicket PrintTicket { get; set; }

        [Indexed]
        public int AttractionId { get; set; }
        [Ignore]
        public virtual Attraction Attraction { get; set; }
        public string ItemTitle { get; set; }
        public string ProductCode { get; set; }
        public string KioskMemo { get; set; }
        public bool PrintBarcode { get; set; }
        public int? ValidTimeInMinutes { get; set; }
        
        public int? CapacityItemId { get; set; }
        
        public string AttractionCode { get; set; }

        public int? BarcodeSymbologyId { get; set; }

        public int? BocaTemplateId { get; set; }

        public bool ReservationNeeded { get; set; }

        public string PackagePluCode { get; set; }

        public string PackageDepartingText { get; set; }

        public int? VmrGroupId { get; set; }

        /// <summary>
        /// Only some fields are copied: ItemTitle, ProductCode, PrintTicket, PrintBarcode,
        /// BocaTemplateId and AttractionId are not carried over to the sale model.
        /// </summary>
        public SaleItemTicketInfo ToDomain()
        {
            return new SaleItemTicketInfo
            {
                AttractionCode = this.AttractionCode,
                CapacityItemId = this.CapacityItemId,
                KioskMemo = this.KioskMemo,
                Memo = this.Memo,
                ReservationNeeded = this.ReservationNeeded,
                ValidTimeInMinutes = this.ValidTimeInMinutes,
                PackageDepartingText = this.PackageDepartingText,
                PackagePluCode = this.PackagePluCode,
                VmrGroupId = this.VmrGroupId,
                BarcodeSymbologyId = BarcodeSymbologyId
            };
        }

        /// <summary>
        /// The id string is the ItemId alone, matching the primary key.
        /// </summary>
        public override string GetIdAsString()
        {
            return this.ItemId.ToString();
        }
    }
}
