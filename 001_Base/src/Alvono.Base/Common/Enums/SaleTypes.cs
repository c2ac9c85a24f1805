/*
 * Sale kinds: Turnover (0, the default), OnInvoice or OnAccount.
 */
namespace Alvono.Base.Common.Enums
{
    public enum SaleTypes
    {
        Turnover = 0,
        OnInvoice = 1,
        OnAccount = 2
    }
}
