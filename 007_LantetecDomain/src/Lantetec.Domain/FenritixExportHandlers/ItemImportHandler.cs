/*
 * Internal three-value status enum numbered from 1, so its default zero names no member.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    internal enum ItemAssortmentStatus
    {
        None = 1,

        InAssortment = 2,

        Searchable = 3
    }
}
