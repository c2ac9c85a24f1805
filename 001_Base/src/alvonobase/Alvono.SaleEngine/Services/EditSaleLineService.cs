/*
 * Changes the quantity of the sale's selected line, which must not be null, and deletes the line
 * when its quantity reaches zero. Only quantity-unit lines that are neither refunded nor locked
 * are changed, and a related line receives the same quantity. Every call that passes the three
 * guards ends in the zero check, which hands off to DeleteSaleLineService.
 */
using System;
using Alvono.SaleModel;

namespace Alvono.SaleEngine.Services
{
    public static class EditSaleLineService
    {
        public static void IncreaseSelectedSaleLineQty(Sale sale, Int32 change)
        {
            SetSelectedSaleLineQty(sale, sale.SelectedSaleLine.Qty + change);
        }

        public static void DecreaseSelectedSaleLineQty(Sale sale, Int32 change)
        {
            SetSelectedSaleLineQty(sale, sale.SelectedSaleLine.Qty - change);
        }

        public static void SetSelectedSaleLineQty(Sale sale, Decimal newQty)
        {
            if (sale.SelectedSaleLine.Refunded)
                return;

            if (sale.SelectedSaleLine.UnitType != VeltaZa.Common.Models.VeltaZa.Enums.UnitType.Quantity) 
                return;

            if (sale.SelectedSaleLine.Locked)
                return;

            // A change that would flip the sign is ignored. For example, Qty 2 decreased by 3
            // gives -1, so Qty stays 2. Decreased by 2, it gives 0, which is not treated as
            // opposite, so the line is set to 0 and then deleted.
            if (!OppositeSigns(newQty, sale.SelectedSaleLine.Qty))
            {
                sale.SelectedSaleLine.Qty = newQty;
                if (sale.SelectedSaleLine.RelatedSaleLine != null)
                {
                    sale.SelectedSaleLine.RelatedSaleLine.Qty = newQty;
                }
            }

            CheckEmptyLine(sale);
        }

        private static Boolean OppositeSigns(Decimal x, Decimal y)
        {
            if (y < 0 && x > 0)
                return true;
            if (y > 0 && x < 0)
                return true;
            return false;
        }

        private static void CheckEmptyLine(Sale sale)
        {
            if (sale.SelectedSaleLine.Qty == 0)
                DeleteSaleLineService.DeleteSelectedSaleLine(sale);
        }
    }
}
