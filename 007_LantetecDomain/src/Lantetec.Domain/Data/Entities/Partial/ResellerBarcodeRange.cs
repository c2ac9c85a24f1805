using System.ComponentModel.DataAnnotations.Schema;
using SQLite;
using Lantetec.Domain.Data.Common;

namespace Lantetec.Domain.Data.Partial
{
    public class ResellerBarcodeRange : BaseEntity
    {
        public override string GetIdAsString()
        {
            // Combines reseller and range start; for example, reseller 5 starting at 1000 gives
            // "5_1000".
            return$"{this.ResellerId}_{this.BarcodeStart}";
        }

        [PrimaryKey]
        public int ResellerId { get; set; }

        public long BarcodeStart { get; set; }

        public long? BarcodeEnd { get; set; }

        [Ignore]
        public virtual Reseller Reseller { get; set; }
    }
}
