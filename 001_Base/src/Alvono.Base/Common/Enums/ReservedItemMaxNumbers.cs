/*
 * Reserved numbers of 1000 each for item groups, subgroups and brands, and 50000 as the item
 * fallback number.
 */
namespace Alvono.Base.Common.Enums
{
    public static class ReservedItemMaxNumbers
    {
        public const long ITEMGROUPS = 1000;
        public const long ITEMSUBGROUPS = 1000;
        public const long ITEMBRANDS = 1000;
        public const long ITEMFALLBACKNUMBER = 50000;
    }
}
