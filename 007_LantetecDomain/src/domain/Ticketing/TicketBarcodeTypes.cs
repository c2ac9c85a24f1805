/*
 * Barcode types numbered 1 to 5, which leaves zero unnamed.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum TicketBarcodeTypes
    {
        Generated = 1,
        Imported = 2,
        None = 3,
        ExternalApi = 4,
        LocalStock = 5,
    }
}
