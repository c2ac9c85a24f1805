/*
 * Describes one order line: quantity, price and discount as decimals, unit type, item and variant
 * codes, and refunded, returned and deleted flags.
 */
using VeltaZa.Common.Models.VeltaZa.Enums;
using System;

namespace QuabeZo.Shared.Models.Orders
{
    public class PosOrderLine
    {
        public long Id { get; set; }
        public decimal Qty { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public decimal Discount { get; set; }
        public string ItemNumber { get; set; }
        public UnitType UnitType { get; set; }
        /// <summary>
        /// Refunded, Returned and Deleted are independent booleans, and nothing here stops several
        /// being true at once.
        /// </summary>
        public bool Refunded { get; set; }
        public bool Returned { get; set; }
        public string VariantCode { get; set; }
        public string VariantDescription { get; set; }
        public bool Deleted { get; set; }
        public decimal Price { get; set; }
    }
}
