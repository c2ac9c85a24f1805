using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A loyalty card schema: how many points a spent amount earns, and what a point is worth when burned.
    /// </summary>
    public class CardSchema
    {
        [PrimaryKey]
        public int SchemaId { get; set; }

        public string Name { get; set; }

        public string PointsName { get; set; }

        public decimal EarnRatio { get; set; }

        public decimal BurnRatio { get; set; }
    }
}
