/*
 * Byte-backed invoice status with the values 0, 1, 2 and 9.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum SalesOrderInvoiceStatus : byte
    {
        NothingInvoiced = 0x00,
        PartiallyInvoiced = 0x01,
        FullyInvoiced = 0x02,
        Cancelled = 0x09,
    }
}
