/*
 * Holds one reserved supplier number limit, SUPPLIERS, as the long constant 1000.
 */
namespace Alvono.Base.Base.Enums;

public static class ReservedSupplierMaxNumbers
{
    public const long SUPPLIERS = 1000;
}
