/*
 * Fixed subgroup numbers: 1 for returns and 2 for invoices.
 */
namespace Alvono.Base.Common.Enums
{
    public static class ReservedSubgroupsNumbers
    {
        public const long RETURNSSUBGROUP = 1;
        public const long INVOICESUBGROUP = 2;
    }
}
