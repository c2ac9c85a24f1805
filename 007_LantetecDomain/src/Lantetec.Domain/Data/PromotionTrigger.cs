using SQLite;

namespace Lantetec.Domain.Data
{
    public class PromotionTrigger
    {
        [PrimaryKey]
        public long PromotionTriggerId { get; set; }
        public long PromotionId { get; set; }
        [Ignore]
        public virtual Promotion Promotion { get; set; }
        public string Barcode { get; set; }
        public bool MultiUse { get; set; }
        public TriggerType TriggerType { get; set; }

    }
}
