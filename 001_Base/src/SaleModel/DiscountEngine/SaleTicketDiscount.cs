/*
 * A SalePromotion subtype with no extra members, which CreateTicketDiscount produces.
 */
namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleTicketDiscount : SalePromotion
    {
    }
}
