/*
 * Async contract that prints an invoice for a Sale and returns a bool result.
 */
using System.Threading.Tasks;

using Alvono.SaleModel;

namespace Lantetec.Domain.Services
{
    public interface IInvoicePrinterService
    {
        Task<bool> PrintInvoice(Sale sale);    
    }
}
