using System.Threading.Tasks;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain.Interfaces
{
    using Alvono.SaleModel;

    /// <summary>
    /// AssignGeneratedBarcodes returns false when the imported range runs short; Import fills the
    /// store it draws from.
    /// </summary>
    public interface ITicketBarcodeRangeService
    {
        /// <summary>
        /// Assign barcodes from imported range.
        /// Only for lines with IncludeTicketBarcode = true.
        /// </summary>
        /// <param name="sale">Sale to get barcodes.</param>
        /// <returns>True if barcode was found for all sale lines, false if not enough barcodes.</returns>
        bool AssignGeneratedBarcodes(Sale sale);

        /// <summary>
        /// Imports barcodes from WebAPI and stores them in database.
        /// </summary>
        Task Import();
    }
}
