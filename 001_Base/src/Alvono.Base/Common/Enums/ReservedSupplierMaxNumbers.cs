/*
 * Reserved supplier number of 1000, held as a long constant.
 */
namespace Alvono.Base.Common.Enums
{
    public static class ReservedSupplierMaxNumbers
    {
        public const long SUPPLIERS = 1000;
    }
}
