namespace Alvono.Base.SaleModel.DiscountEngine
{
    public class SaleTicketDiscount : SalePromotion
    {
    }
}
