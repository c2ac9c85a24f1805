/*
 * Per-unit part of a sale line with its discounts; Discount sums their UnitDiscount values and is
 * 0 when there are none.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvono.SaleModel
{
    public class SaleLineDetail
    {
        public virtual IList<SaleLineDiscount> SaleLineDiscounts { get; set; } = new List<SaleLineDiscount>();

        public decimal Discount => SaleLineDiscounts.Sum(d => d.UnitDiscount);
    }
}
