/*
 * Stores a sale asynchronously and reports success; showProgressDialog defaults to true.
 */
using System.Threading.Tasks;
using Alvono.SaleModel;

namespace Lantetec.Domain.Interfaces
{
    public interface ISaleStorageService
    {
        Task<bool> StoreSale(Sale sale, bool showProgressDialog = true);
    }
}
