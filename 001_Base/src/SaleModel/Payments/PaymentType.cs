/*
 * Payment type categories with fixed, non-contiguous numbers (1, 2, 5, 6 and 20); the default 0
 * matches no category.
 */
using Newtonsoft.Json;
using Alvono.Base.SaleModel.DiscountEngine;
using Alvono.Base.PosTicket.Enums;

namespace Alvono.SaleModel
{
    /// <summary>
    /// Payment type category
    /// </summary>
    public enum PaymentTypeCategory
    {
        Cash = 1,
        Eft = 2,
        Voucher = 5,
        Loyalty = 6,
        Other = 20
    }
}
