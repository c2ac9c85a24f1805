/*
 * Reads PosTransactionStorageItem records scoped by company id, by guid, guid set, string
 * identifier, starting key, customer reference, location or UTC time.
 */
using System;
using System.Collections.Generic;

using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IPosTransactionStorageItemRepository : IRepository<PosTransactionStorageItem>
    {
        /// <summary>
        /// The three Get overloads differ only in the key: one Guid, many Guids, or a string
        /// identifier.
        /// </summary>
        PosTransactionStorageItem Get(Guid guid, int companyId);

        IEnumerable<PosTransactionStorageItem> Get(IEnumerable<Guid> transactionGuids, int companyId);

        PosTransactionStorageItem Get(string transactionIdentifier, int companyId);

        IEnumerable<PosTransactionStorageItem> GetAllFromId(long key, int companyId);

        IEnumerable<PosTransactionStorageItem> GetCustomerTransactions(string customerReference, int companyId);

        IEnumerable<PosTransactionStorageItem> GetOnHoldTransactions(int locationId, int companyId);

        /// <summary>
        /// Unlike the other lookups this one takes no company id, only the long transaction id.
        /// </summary>
        PosTransactionStorageItem GetTransactionById(long transactionId);

        IEnumerable<PosTransactionStorageItem> GetTransactions(int companyId, DateTime utc);
    }
}
