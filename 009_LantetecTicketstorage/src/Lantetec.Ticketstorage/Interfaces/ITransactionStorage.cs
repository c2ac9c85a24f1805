/*
 * Persistence contract for TransactionStorageItem records, where most calls take a companyId and
 * lookups go by Guid, string identifier, customer reference, location, date or a long key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantetec.Ticketstorage.Interfaces
{
    public interface ITransactionStorage
    {
        Task Create(TransactionStorageItem storageItem);
        Task Update(IEnumerable<TransactionStorageItem> transactions, int companyId);
        Task Remove(IEnumerable<Guid> transactionGuids, int companyId);
        Task<TransactionStorageItem> Get(Guid guid, int companyId);
        Task<IEnumerable<TransactionStorageItem>> Get(IEnumerable<Guid> transactionGuids, int companyId);
        Task<TransactionStorageItem> Get(string transactionIdentifier, int companyId);
        Task<IEnumerable<TransactionStorageItem>> GetCustomerTransactions(string customerReference, int companyId);
        /// <summary>
        /// Takes locationId before companyId, the reverse of
        /// ITransactionStorageService.GetOnHoldTransactions, so arguments must be swapped when
        /// forwarding positionally.
        /// </summary>
        Task<IEnumerable<TransactionStorageItem>> GetOnHoldTransactions(int locationId, int companyId);
        Task<IEnumerable<TransactionStorageItem>> GetAllFromId(long key, int companyId);
        Task<IEnumerable<TransactionStorageItem>> GetTransactions(int companyId, DateTime utc);
        Task<bool> Exists(Guid guid, int companyId);
        /// <summary>
        /// Single-item counterpart of the batch Update above; both take companyId alongside the
        /// items.
        /// </summary>
        Task Update(TransactionStorageItem transaction, int companyId);
    }
}
