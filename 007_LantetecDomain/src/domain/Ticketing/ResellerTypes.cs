/*
 * Reseller types numbered 1 to 11; no member is 0, so default(ResellerTypes) is unnamed.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum ResellerTypes
    {
        None = 1,
        PreOnline = 2,
        PostOnline = 3,
        PreOffline = 4,
        PostOffline = 5,
        ShopInShop = 6,
        ITB = 7,
        KAS = 8,
        Partner = 9,
        OnlineGroup = 10,
        Commission = 11,
    }
}
