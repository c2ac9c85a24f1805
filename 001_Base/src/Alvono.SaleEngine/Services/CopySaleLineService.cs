/*
 * Duplicates the sale's selected line, and its related line if there is one, as new lines added to
 * the sale. Nothing happens when no line is selected or the line is locked, refunded or not of the
 * Normal unit type.
 */
namespace Alvono.SaleEngine.Services
{
    using System;
    using Alvono.Base.Extensions;
    using Alvono.SaleModel;

    public static class CopySaleLineService
    {
        public static void CopySelectedSaleLine(Sale sale)
        {
            if (sale.SelectedSaleLine == null) return;

            if (sale.SelectedSaleLine.Locked) return;

            if (sale.SelectedSaleLine.Refunded) return;

            if (sale.SelectedSaleLine.UnitType != UnitTypes.Normal) return;

            DoCopy(sale, sale.SelectedSaleLine);
            if (sale.SelectedSaleLine.HasRelatedSaleLine)
            {
                // The related line is copied without the checks applied to the selected line.
                DoCopy(sale, sale.SelectedSaleLine.RelatedSaleLine);
            }
        }

        private static void DoCopy(Sale sale, SaleLine saleLine)
        {
            var copiedSaleLine = saleLine.Copy();
            // A fresh Guid keeps the copy distinct from its source.
            copiedSaleLine.Guid = Guid.NewGuid();
            sale.AddSaleLine(copiedSaleLine);
        }
    }
}
