/*
 * SQLite entity for one barcode range of a reseller; BarcodeEnd may be null.
 */
using System.ComponentModel.DataAnnotations.Schema;
using SQLite;
using Lantetec.Domain.Data.Common;

namespace Lantetec.Domain.Data.Partial
{
    public class ResellerBarcodeRange : BaseEntity
    {
        public override string GetIdAsString()
        {
            // This matches the unique composite index, e.g. reseller 5 starting at 1000 gives
            // "5_1000".
            return$"{this.ResellerId}_{this.BarcodeStart}";
        }

        [Indexed(Name = "ResellerBarcodeRange_Key", Order = 1, Unique = true)]
        public int ResellerId { get; set; }

        [Indexed(Name = "ResellerBarcodeRange_Key", Order = 2, Unique = true)]
        public long BarcodeStart { get; set; }

        public long? BarcodeEnd { get; set; }

        [Ignore]
        public virtual Reseller Reseller { get; set; }
    }
}
