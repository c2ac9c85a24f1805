/*
 * Order types numbered 1 to 6, so the zero default matches no member.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum SalesOrderOrderType
    {
        ManuallyCreated = 1,
        WebOrder = 2,
        ResellerOrder = 3,
        ShopOrder = 4,
        Other = 5,
        LinkedOrder = 6,
    }
}
