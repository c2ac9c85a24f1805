/*
 * Holds a card's barcode, card and schema ids and names, point balance, earned points, and
 * optional activation and deactivation times.
 */
using System;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleDiscountEngineCard
    {
        public string Barcode { get; set; }

        public decimal Points { get; set; }

        public decimal EarnedPoints { get; set; }

        public DateTime? Activated { get; set; }

        public DateTime? Deactivated { get; set; }

        public long CardId { get; set; }

        public long SchemaId { get; set; }

        public string SchemaName { get; set; }

        public string PointsName { get; set; }
    }
}
