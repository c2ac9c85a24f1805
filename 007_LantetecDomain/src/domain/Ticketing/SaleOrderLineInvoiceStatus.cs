/*
 * Order line invoice states numbered 0 to 2, starting at Initial.
 */
namespace Lantetec.Domain.Ticketing;

public enum SaleOrderLineInvoiceStatus
{
    Initial,

    OnInvoice,

    Paid
}
