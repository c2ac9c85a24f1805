/*
 * Assigns ticket barcodes to a given sale and returns nothing.
 */
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain.Interfaces
{
    using Alvono.SaleModel;

    public interface ITicketBarcodeService
    {
        void Assign(Sale sale);
    }
}
