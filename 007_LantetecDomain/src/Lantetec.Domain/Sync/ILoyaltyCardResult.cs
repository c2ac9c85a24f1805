/*
 * Sync result for a loyalty card, holding customer name, card id, barcode, and schema id and name,
 * with the members written with explicit public modifiers.
 */
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Sync
{
    public interface ILoyaltyCardResult : ISyncResult
    {
        public string CustomerName { get; set; }

        public long CardId { get; set; }

        public string Barcode { get; set; }

        public long SchemaId { get; set; }

        public string SchemaName { get; set; }
    }
}
