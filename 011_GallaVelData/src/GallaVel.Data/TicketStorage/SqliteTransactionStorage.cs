using Alvono.Base;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Enums;
using Lantetec.Domain.Repositories;
using Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Interfaces;

namespace GallaVel.Data.TicketStorage
{
    public class SqliteTransactionStorage : ITransactionStorage
    {
        private readonly IPosTransactionStorageItemRepository _posTransactionStorageItemRepository;

        public SqliteTransactionStorage(IPosTransactionStorageItemRepository posTransactionStorageItemRepository)
        {
            _posTransactionStorageItemRepository = posTransactionStorageItemRepository;
        }

        public async Task Create(TransactionStorageItem storageItem)
        {
            if (storageItem == null)
                throw new ArgumentNullException(nameof(storageItem));

            if (storageItem.PosTicket == null)
            {
                throw new Exception("PosTicket is null in storage item.");
            }

            // The parent Guid is looked up within the same company. If there is no parent Guid, or
            // no row is found for it, ParentTransactionId stays null.
            var parentTransaction = storageItem.ParentTransactionGuid != null ? await Get(storageItem.ParentTransactionGuid.Value, storageItem.CompanyId) : (TransactionStorageItem?)null;
            var posTicket = storageItem.PosTicket;
            // TicketData takes the item's PosTicketJson as given rather than re-serializing the
            // ticket. The reservation fields are not set, so a new row starts with their defaults.
            var dbTransaction = new PosTransactionStorageItem()
            {
                TicketData = storageItem.PosTicketJson,
                ParentTransactionId = parentTransaction?.Id,
                DeviceId = storageItem.DeviceId,
                DeviceShiftId = posTicket.ShiftId,
                Guid = posTicket.Guid,
                IsExported = false, //Tickets always must have false on this property on creation
                IsFinished = posTicket.IsFinished,
                IsRefunded = false, //Transactions must have false on this property on creation by default
                LocationId = posTicket.LocationId,
                TransactionDate = posTicket.TransactionDate,
                TransactionDateUtc = posTicket.TransactionDateUtc,
                TransactionIdentifier = storageItem.TransactionIdentifier,
                UserId = posTicket.UserId,
                TicketType = posTicket.TicketTypeEnum,
                TicketNumber = posTicket.TicketNumber,
                CustomerReference = posTicket.CustomerReference,
                ExternalIdentifier = storageItem.ExternalIdentifier,
                CompanyId = storageItem.CompanyId
            };

            _posTransactionStorageItemRepository.Add(dbTransaction);
        }

        public Task<TransactionStorageItem?> Get(Guid guid, int companyId)
        {
            var transaction = _posTransactionStorageItemRepository.Get(guid, companyId);
            // Loads the parent row into ParentTransaction before mapping. If no row matches, the
            // result is a completed task holding null.
            LoadParentTransaction(transaction);
            return ToDomainObject(transaction).ToTask();
        }

        public Task<IEnumerable<TransactionStorageItem>> Get(IEnumerable<Guid> transactionGuids, int companyId)
        {
            // Unlike the single-item Get overloads, parents are not loaded here. Select is lazy,
            // so rows are mapped each time the returned sequence is enumerated.
            return _posTransactionStorageItemRepository.Get(transactionGuids, companyId).Select(s => ToDomainObject(s)).ToTask();
        }

        public Task<TransactionStorageItem?> Get(string transactionIdentifier, int companyId)
        {
            var transaction = _posTransactionStorageItemRepository.Get(transactionIdentifier, companyId);
            LoadParentTransaction(transaction);
            return ToDomainObject(transaction).ToTask();
        }

        public Task<IEnumerable<TransactionStorageItem>> GetAllFromId(long key, int companyId)
        {
            return _posTransactionStorageItemRepository.GetAllFromId(key, companyId).Select(s => ToDomainObject(s)).ToTask();
        }

        public Task<IEnumerable<TransactionStorageItem>> GetCustomerTransactions(string customerReference, int companyId)
        {
            var transactions = _posTransactionStorageItemRepository.GetCustomerTransactions(customerReference, companyId);
            return transactions.Select(t => ToDomainObject(t)).ToTask();
        }

        public Task<IEnumerable<TransactionStorageItem>> GetOnHoldTransactions(int locationId, int companyId)
        {
            var transactions = _posTransactionStorageItemRepository.GetOnHoldTransactions(locationId, companyId);
            return transactions.Select(t => ToDomainObject(t)).ToTask();
        }

        public Task<IEnumerable<TransactionStorageItem>> GetTransactions(int companyId, DateTime date)
        {
            return _posTransactionStorageItemRepository.GetTransactions(companyId, date).Select(s => ToDomainObject(s)).ToTask();
        }

        public Task Remove(IEnumerable<Guid> transactionGuids, int companyId)
        {
            var transactions = _posTransactionStorageItemRepository.Get(transactionGuids, companyId);
            // Only rows stored for this company are deleted. Unknown Guids are ignored, and when
            // nothing matches, the delete call is skipped.
            if (transactions.Any())
            {
                _posTransactionStorageItemRepository.DeleteList(transactions.ToList().AsReadOnly());
            }
            return Task.CompletedTask;
        }

        public Task Update(IEnumerable<TransactionStorageItem> transactions, int companyId)
        {
            var transactionGuids = transactions.Select(s => s.Guid).ToList();
            // Indexing by Guid lets each incoming item find its row. ToDictionary throws if two
            // fetched rows share a Guid.
            var dbTransactions = _posTransactionStorageItemRepository.Get(transactionGuids, companyId).ToList().ToDictionary(s => s.Guid);

            foreach (var transaction in transactions)
            {
                // Items with no stored row are skipped, so this overload never creates rows.
                if (dbTransactions.ContainsKey(transaction.Guid))
                {
                    MapToDbObject(transaction, dbTransactions[transaction.Guid]);
                }
            }
            _posTransactionStorageItemRepository.UpdateList(dbTransactions.Values.ToList().AsReadOnly());
            return Task.CompletedTask;
        }

        private void MapToDbObject(TransactionStorageItem source, PosTransactionStorageItem target)
        {
            // TicketData is re-serialized from PosTicket rather than reused. Reference loops are
            // ignored, and TypeNameHandling.Auto writes type names wherever the runtime type
            // differs from the declared type.
            target.TicketData = JsonConvert.SerializeObject(source.PosTicket, new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, TypeNameHandling = TypeNameHandling.Auto });
            target.DeviceId = source.PosTicket.DeviceId;
            target.DeviceShiftId = source.PosTicket.ShiftId;
            target.Guid = source.PosTicket.Guid;
            target.IsExported = source.IsExported;
            target.IsFinished = source.PosTicket.IsFinished;
            target.IsRefunded = source.IsRefunded;
            target.LocationId = source.PosTicket.LocationId;
            target.TransactionDate = source.PosTicket.TransactionDate;
            target.TransactionDateUtc = source.PosTicket.TransactionDateUtc;
            target.TransactionIdentifier = source.TransactionIdentifier;
            target.UserId = source.PosTicket.UserId;
            target.TicketType = source.PosTicket.TicketTypeEnum;
            target.TicketNumber = source.PosTicket.TicketNumber;
            target.CustomerReference = source.PosTicket.CustomerReference;
            target.ExternalIdentifier = source.ExternalIdentifier;
            // Here DeviceId and CompanyId come from the ticket, while Create takes them from the
            // storage item.
            target.CompanyId = source.PosTicket.CompanyId;
            target.RefundReservedForDevice = source.RefundingOnDevice;
            target.ReservedForRefund = source.RefundReservationExpiration;
            target.RestoreReservedForDevice = source.RestoringOnDevice;
            target.ReservedForRestore = source.RestoreReservationExpiration;
        }

        private TransactionStorageItem? ToDomainObject(PosTransactionStorageItem? dbTransaction)
        {
            if (dbTransaction == null)
                return null;

            // The domain item is rebuilt from the stored JSON plus the row's flags and
            // identifiers. Ticket values duplicated in other row columns are not read back.
            var storageItem = new TransactionStorageItem(
                dbTransaction.TicketData,
                dbTransaction.IsExported,
                dbTransaction.IsRefunded,
                dbTransaction.ParentTransactionGuid,
                dbTransaction.ExternalIdentifier)
            {
                Id = dbTransaction.Id,
                RefundingOnDevice = dbTransaction.RefundReservedForDevice,
                RefundReservationExpiration = dbTransaction.ReservedForRefund,
                RestoringOnDevice = dbTransaction.RestoreReservedForDevice,
                RestoreReservationExpiration = dbTransaction.ReservedForRestore,
            };

            return storageItem;
        }

        private void LoadParentTransaction(PosTransactionStorageItem? transaction)
        {
            if (transaction == null)
                return;
                        
            if (transaction.ParentTransactionId != null)
            {
                // The parent is fetched by its database Id, not by its Guid.
                transaction.ParentTransaction = _posTransactionStorageItemRepository.GetTransactionById(transaction.ParentTransactionId.Value);
            }
        }

        public async Task<bool> Exists(Guid guid, int companyId)
        {
            // Runs synchronously despite being async, and the predicate limits the match to one
            // company.
            return _posTransactionStorageItemRepository.Any(s => s.CompanyId == companyId && s.Guid == guid);
        }

        public async Task Update(TransactionStorageItem transaction, int companyId)
        {
            // Unlike the batch overload, this fetches a single row by Guid and company and updates
            // it on its own.
            var dbTransaction = _posTransactionStorageItemRepository.Get(transaction.Guid, companyId);
            MapToDbObject(transaction, dbTransaction);

            _posTransactionStorageItemRepository.Update(dbTransaction);
        }
    }
}
