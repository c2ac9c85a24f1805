/*
 * Toggles a sale line between sold and returned by negating its quantity and flipping Returned;
 * null, locked or linked lines stay unchanged.
 */
using Alvono.SaleModel;

namespace Alvono.SaleEngine.Services
{
    public static class ReturnService
    {
        public static void ReturnSaleLine(SaleLine saleLine)
        {
            if (saleLine == null) return;
            if (saleLine.Locked) return;
            if (saleLine.HasRelatedSaleLine) return;
            saleLine.Qty = -saleLine.Qty;
            saleLine.Returned = !saleLine.Returned;
            
        }
    }
}
