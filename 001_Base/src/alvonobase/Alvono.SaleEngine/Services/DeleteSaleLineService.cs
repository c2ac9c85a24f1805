/*
 * Deletes a sale line and keeps the selection and manual discounts consistent. Null, foreign,
 * locked or refunded lines are left alone; this includes the lines that ticket conversion locks as
 * related lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.SaleModel;

namespace Alvono.SaleEngine.Services
{
    public static class DeleteSaleLineService
    {
        public static void DeleteSelectedSaleLine(Sale sale)
        {
            DeleteSaleLine(sale, sale.SelectedSaleLine);
        }

        public static void DeleteSaleLine(Sale sale, SaleLine saleLine)
        {
            if (saleLine == null)
                return;

            if (!sale.SaleLines.Contains(saleLine))
                return;

            if (saleLine.Locked)
                return;

            if (saleLine.Refunded)
                return;

            if (saleLine.HasRelatedSaleLine)
                sale.SaleLines.Remove(saleLine.RelatedSaleLine);

            // The index is read after any related line has been removed. Selection moves to the
            // line just before the removed one, or to index 0 when the first line was removed.
            var saleLineIndex = sale.SaleLines.IndexOf(saleLine);
            sale.SaleLines.Remove(saleLine);
            if (sale.SaleLines.Count > 0)
                sale.SelectedSaleLine = sale.SaleLines[saleLineIndex - 1 < 0 ? 0 : saleLineIndex - 1];

            sale.ManualDiscounts.RemoveOf(saleLine);
        }

    }
}
