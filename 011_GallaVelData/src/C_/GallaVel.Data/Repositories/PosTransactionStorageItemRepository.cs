/*
 * Queries stored POS transaction items; every method except GetTransactionById filters by
 * CompanyId. Each builds a predicate for the base Query, and single lookups take the first match.
 * Id serves as an ordering key for the newest-first lookup and for reads past a known Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class PosTransactionStorageItemRepository : SqliteRepository<PosTransactionStorageItem>, IPosTransactionStorageItemRepository
    {
        public PosTransactionStorageItemRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// When several rows in the company share a guid, ordering by Id descending returns the one
        /// with the highest Id.
        /// </summary>
        public PosTransactionStorageItem Get(Guid guid, int companyId)
        {
            return Query(s => s.Guid == guid && s.CompanyId == companyId).OrderByDescending(s => s.Id).FirstOrDefault();
        }

        public IEnumerable<PosTransactionStorageItem> Get(IEnumerable<Guid> transactionGuids, int companyId)
        {
            return Query(s => transactionGuids.Contains(s.Guid) && s.CompanyId == companyId);
        }

        public PosTransactionStorageItem Get(string transactionIdentifier, int companyId)
        {
            return Query(s => s.TransactionIdentifier == transactionIdentifier && s.CompanyId == companyId).FirstOrDefault();
        }

        /// <summary>
        /// The comparison is strictly greater than key: key 40 returns Ids 41 and up, so passing
        /// the last Id seen yields only later rows.
        /// </summary>
        public IEnumerable<PosTransactionStorageItem> GetAllFromId(long key, int companyId)
        {
            return Query(s => s.CompanyId == companyId && s.Id > key);
        }

        public IEnumerable<PosTransactionStorageItem> GetCustomerTransactions(string customerReference, int companyId)
        {
            return Query(s => s.CompanyId == companyId && s.CustomerReference == customerReference);
        }

        public IEnumerable<PosTransactionStorageItem> GetOnHoldTransactions(int locationId, int companyId)
        {
            return Query(s => s.CompanyId == companyId && s.LocationId == locationId && !s.IsFinished);
        }

        public PosTransactionStorageItem GetTransactionById(long transactionId)
        {
            return Query(s => s.Id == transactionId).FirstOrDefault();
        }

        public IEnumerable<PosTransactionStorageItem> GetTransactions(int companyId, DateTime utc)
        {
            var start = utc.Date;
            // The window spans the calendar day of utc: for 14:30 the bounds are 00:00:00 and
            // 23:59:59 of that day, both inclusive, and the time part of utc is ignored.
            var end = utc.Date.AddDays(1).AddSeconds(-1);
            
            return Query(t => t.TransactionDateUtc >= start && t.TransactionDateUtc <= end && t.CompanyId == companyId);
        }
    }
}
