/*
 * Which price a package print shows; Discounted is 0, so it is the default.
 */
namespace Alvono.Base.Base.Enums
{
    public enum PackagePrintPriceTypeEnum
    {
        Discounted = 0, Retail = 1, None = 2, Package = 3
    }
}
