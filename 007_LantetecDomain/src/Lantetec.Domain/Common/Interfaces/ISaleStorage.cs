/*
 * Keeps a stored sale: save a Sale, read it back as a StoredSale, check whether one exists, or
 * remove it.
 */
using System.Threading.Tasks;
using Alvono.SaleModel;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Interfaces
{
    public interface ISaleStorage
    {
        Task SaveAsync(Sale sale);
        Task<StoredSale> GetSaleAsync();
        void Remove();
        bool Exists();
    }
}
