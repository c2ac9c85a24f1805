/*
 * Stores POS tickets received as JSON and manages refund and restore reservations on stored
 * transactions, all through the injected ITransactionStorage. Store parses the JSON into a
 * PosTicketRoot and deletes unfinished merged tickets. For a refund ticket it then validates the
 * original and marks it refunded, writes the new row, and only then updates the original. Refund
 * reservation stores the reserving device and an expiry on a transaction, and Store or
 * ReleasePosTicketRefundLock clears them. Restore reservation uses its own fields, which
 * ReleasePosTicketRestoreLock clears, as does Store for a stopped ticket with refund info.
 * Reservation methods are serialized per kind by static semaphores, while release methods and
 * Store take no lock.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.Models;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Utils;
using Alvono.SaleEngine.Services;
using Serilog;
using QuabeZo.Shared.Models;
using Lantetec.Ticketstorage.Exceptions;
using Lantetec.Ticketstorage.Extensions;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Serialization;

namespace Lantetec.Ticketstorage.Services
{
    public class TransactionStorageService : ITransactionStorageService
    {
        /// <summary>
        /// The only store this service reads and writes. Every lookup is by transaction guid, or a
        /// list of guids, together with the companyId.
        /// </summary>
        readonly ITransactionStorage _dataAccess;

        /// <summary>
        /// Static, so only one refund reservation runs at a time across all instances in this
        /// process; other processes are not covered. A count of one makes it a mutual exclusion
        /// lock.
        /// </summary>
        private static SemaphoreSlim _reserveRefundLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards both restore reservation methods, single and batch, so they cannot interleave
        /// with each other within the process.
        /// </summary>
        private static SemaphoreSlim _reserveRestoreLock = new SemaphoreSlim(1, 1);

        public TransactionStorageService(ITransactionStorage dataAccess)
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// ! Warning ! The configureSerializeation is used for mapping properties of POS ticket references using JSON serialization / deserialization. Do not remove. Used for localization.
        /// </summary>
        /// <param name="dataAccess"></param>
        /// <param name="configureSerialization"></param>
        public TransactionStorageService(ITransactionStorage dataAccess, Action<Newtonsoft.Json.JsonSerializerSettings> configureSerialization)
        {
            _dataAccess = dataAccess;

            // SerializationConfiguration.JsonSerializerSettings is one static instance, so the
            // callback's changes apply to every later deserialization through it in the process. A
            // null callback throws NullReferenceException here.
            configureSerialization(SerializationConfiguration.JsonSerializerSettings);
        }
    
        public async Task Store(int companyId, int deviceId, string posTicketJson,
            string externalIdentifier = null, bool useRefundLogic = true)
        {
            Stopwatch sw = StopWatchHelper.CreateAndStart();

            // Arguments are checked before any parsing or storage access, so invalid input throws
            // TicketStorageException with no side effects.
            if (string.IsNullOrWhiteSpace(posTicketJson))
                throw new TicketStorageException("Posticket JSON cannot be null or whitespace");

            if (companyId <= 0)
                throw new TicketStorageException($"CompanyId={companyId} is invalid");

            if (deviceId <= 0)
                throw new TicketStorageException($"DeviceId={deviceId} is invalid");

            TransactionStorageItem transactionToRefund = null;

            var posTicketRoot = new PosTicketRoot(posTicketJson);

            Log.ForContext("SaleGuid", posTicketRoot.Guid).Information("Start saving posticket {@posticket}", posTicketJson);

            // Runs before the refund checks below, so unfinished merged tickets are already
            // deleted even if a later check throws.
            await RemoveMergedPosTickets(companyId, posTicketRoot, deviceId);

            // With useRefundLogic false, a refund ticket skips every check in this block and is
            // stored without marking any original as refunded.
            if (posTicketRoot.IsRefundTicket && useRefundLogic)
            {
                var refundInfo = posTicketRoot.GetRefundInfo();

                if (refundInfo == null)
                    throw new TicketStorageException($"Refund info object not found on posticket '{posTicketRoot.Guid}' in company '{companyId}'.");

                // The original is looked up by the guid in the refund info, not by this ticket's
                // own guid.
                transactionToRefund = await _dataAccess.Get(refundInfo.Guid, companyId);

                if (transactionToRefund == null)
                {
                    Log.Error("Transaction '{transactionGuid}' to refund in company '{companyId}' not found.", refundInfo.Guid, companyId);

                    throw new TicketStorageException($"Transaction '{refundInfo.Guid}' for refund not found in company '{companyId}'");
                }

                if (transactionToRefund.IsRefunded)
                {
                    throw new TicketStorageException($"Transaction {transactionToRefund.Guid} is already refunded.");
                }

                // An offline refund skips both reservation checks, so the original can be refunded
                // without an active reservation.
                if (!refundInfo.Offline)
                {
                    if (transactionToRefund.IRefundReservationExpired())
                        throw new TicketStorageException($"Transaction '{transactionToRefund.Guid}' reservation for refund is expired.");

                    // A reservation held by another device blocks the refund only when this ticket
                    // carries no sale. The check passes when the ticket has a sale, when the same
                    // device holds the reservation, or when no device does.
                    if (transactionToRefund.RefundingOnDevice.HasValue && (transactionToRefund.RefundingOnDevice != deviceId && posTicketRoot.GetPosTicketSale() == null))
                        throw new TicketStorageException($"Transaction '{transactionToRefund.Guid}' is reserved for refund for other device '{transactionToRefund.RefundingOnDevice}'.");
                }

                if (!posTicketRoot.IsFinished)
                    throw new TicketStorageException($"Refund transaction '{posTicketRoot.Guid}' is not finished.");

                // These changes stay in memory until the Update after Create below, so if Create
                // throws the original is not marked refunded.
                transactionToRefund.IsRefunded = true;
                transactionToRefund.RefundReservationExpiration = null;
                transactionToRefund.RefundingOnDevice = null;
            }
            
            // Runs for any stopped ticket carrying refund info, even when useRefundLogic is false.
            // It clears the restore reservation fields on the referenced transaction and saves
            // them at once.
            if (posTicketRoot.HasRefundInfo && posTicketRoot.IsStopped)
            {
                PosTicketRefundInfo refundInfo = posTicketRoot.GetRefundInfo();

                TransactionStorageItem transactionToUnRefund = await _dataAccess.Get(refundInfo.Guid, companyId);
                transactionToUnRefund.RestoreReservationExpiration = null;
                transactionToUnRefund.RestoringOnDevice = null;

                await _dataAccess.Update(transactionToUnRefund.ToL(), companyId);
            }

            // Looked up by this ticket's own guid to detect an earlier save of the same ticket.
            TransactionStorageItem existingTransaction = await _dataAccess.Get(posTicketRoot.Guid, companyId);

            // A saved finished ticket may be replaced only by another finished one. Example: saved
            // finished with incoming unfinished throws, while saved unfinished with incoming
            // finished passes.
            if (existingTransaction != null && existingTransaction.IsFinished && !posTicketRoot.IsFinished)
                throw new TicketStorageException($"Cannot save posticket because incoming posticket {posTicketRoot.Guid} already exists and saved posticket is finished.");

            //remove saved transaction with the same guid
            if (posTicketRoot.IsFinished && !posTicketRoot.IsRefundTicket)
                await _dataAccess.Remove(posTicketRoot.Guid.ToL(), companyId);

            // Passes the original's guid, which is null unless the refund block above ran.
            await _dataAccess.Create(new TransactionStorageItem(posTicketJson, false, false, transactionToRefund?.Guid, externalIdentifier));

            if (transactionToRefund != null)
                await _dataAccess.Update(transactionToRefund.ToL(), companyId);

            // The stopwatch started at entry, so the logged time covers validation, merged-ticket
            // removal and every storage call.
            Log.ForContext("SaleGuid", posTicketRoot.Guid).Information("Transaction saved in {transactionSavingTime} " +
                                       "(CompanyId: {companyId}, LocationId: {locationId}, DeviceId: {deviceId}, Guid: {posticketGuid}, TicketNumber: {ticketNumber})",
                StopWatchHelper.MeasureAndRestart(sw),
                companyId, posTicketRoot.LocationId, deviceId, posTicketRoot.Guid, posTicketRoot.TicketNumber);
        }

        /// <summary>
        /// Returns a list of at most one ticket. Each failed precondition logs a warning and
        /// returns the empty list rather than throwing.
        /// </summary>
        public async Task<IEnumerable<PosTicket>> GetTransactionsForRefund(int companyId, string transactionIdentifier)
        {
            var td = await _dataAccess.Get(transactionIdentifier, companyId);

            var resultTickets = new List<PosTicket>();

            if (td == null)
            {
                Log.Warning("Transaction '{transactionIdentifier}' is not found.", transactionIdentifier);
                return resultTickets;
            }
            
            if (!td.IsExported)
            {
                Log.Warning("Transaction '{transactionGuid}' is not exported. It could not be refunded.", td.Guid);
                return resultTickets;
            }

            if (!td.IsFinished)
            {
                Log.Warning("Transaction '{transactionGuid}' is not finished. It could not be refunded.", td.Guid);
                return resultTickets;
            }

            // Only Sale and PartialRefund tickets pass, so a partial refund can itself be refunded
            // further.
            if (td.TicketType != TicketTypeEnum.Sale && td.TicketType != TicketTypeEnum.PartialRefund)
            {
                Log.Warning("Transaction '{transactionGuid}' is not a sale or partial refund. Transaction type '{transactionType}' " +
                    "could not be refunded.", td.Guid, td.TicketType);
                return resultTickets;
            }

            PosTicket virtualTicket = null;
    
            // An already refunded transaction still yields a ticket, but with its objects cleared,
            // so it holds nothing left to refund.
            if (td.IsRefunded)
            {
                Log.Warning("Transaction '{transactionGuid}' is already refunded.", td.Guid);

                virtualTicket = td.PosTicket;
                virtualTicket.Objects.Clear();
            }
            else
            {
                // Otherwise the private overload walks the parent chain and combines the tickets.
                virtualTicket = await GetTransactionsForRefund(companyId, td);
            }

            // Sale items with AllowRefund false are dropped from the returned ticket, in both the
            // refunded and the combined case.
            var invalidManualLotteryTypeItems = virtualTicket.GetObjectsOfType<PosTicketItemSale>().Where(x => !x.AllowRefund);

            if (invalidManualLotteryTypeItems.Any())
            {
                invalidManualLotteryTypeItems.ForEach(x => { virtualTicket.Objects.Remove(x); });
            }

            resultTickets.Add(virtualTicket);

            return resultTickets;
        }

        public async Task<IEnumerable<TransactionStorageItem>> GetOnHoldTransactions(int companyId, int locationId)
        {
            return await _dataAccess.GetOnHoldTransactions(locationId, companyId);
        }

        /// <summary>
        /// Checks and sets the refund reservation inside _reserveRefundLock, so within this process
        /// two devices reserving the same transaction at once cannot both see it as free.
        /// </summary>
        public async Task<TransactionReservationResult> ReservePosTickerForRefund(int companyId, int deviceId, Guid transactionGuid)
        {            
            await _reserveRefundLock.WaitAsync();

            Log.ForContext("SaleGuid", transactionGuid).Information("Reserve transaction for refund");

            try
            {
                var transaction = await _dataAccess.Get(transactionGuid, companyId);

                if (transaction == null)
                {
                    Log.Warning("Transaction not found for company '{companyId}' and guid '{transactionGuid}'.", companyId, transactionGuid);

                    return new TransactionReservationResult { Status = PosTicketReservationEnum.NotFound };
                }

                if (transaction.IsRefundReservationPossible(deviceId))
                {
                    // SqlDateTime.MaxValue is the largest value the SQL datetime type holds, used
                    // here as the expiry.
                    transaction.RefundReservationExpiration = SqlDateTime.MaxValue.Value;
                    transaction.RefundingOnDevice = deviceId;

                    await _dataAccess.Update(transaction.ToL(), companyId);

                    Log.ForContext("SaleGuid", transactionGuid).Information("Transaction '{transactionGuid}' is reserved for device '{deviceId}' for refund.", 
                        transactionGuid, deviceId);

                    return new TransactionReservationResult
                    {
                        Status = PosTicketReservationEnum.Reserved,
                        PosTicket = (await GetTransactionByGuid(companyId, transactionGuid))?.PosTicket
                    };
                }

                // Reached when IsRefundReservationPossible returns false for this device.
                Log.ForContext("SaleGuid", transactionGuid).Information("Transaction '{transactionGuid}' in company '{companyId}' is currenlty refunding on another device '{reservedForDeviceId}'.", transactionGuid,
                    companyId, transaction.RefundingOnDevice);

                return new TransactionReservationResult { Status = PosTicketReservationEnum.AlreadyReserved };
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or update is logged and returned as Failed rather
                // than thrown, and the finally block still releases the semaphore.
                Log.ForContext("SaleGuid", transactionGuid).Error(ex, "Failed to reserve transaction '{transactionGuid}' for refund in company '{companyId}' for device '{deviceId}'.", transactionGuid, 
                    companyId, deviceId);

                return new TransactionReservationResult { Status = PosTicketReservationEnum.Failed };
            }
            finally
            {
                _reserveRefundLock.Release();
            }
        }

        /// <summary>
        /// Takes no semaphore. Clears the refund reservation when this device or no device holds
        /// it, and refuses only when another device holds it.
        /// </summary>
        public async Task<bool> ReleasePosTicketRefundLock(int companyId, int deviceId, Guid transactionGuid)
        {
            TransactionStorageItem t = await _dataAccess.Get(transactionGuid, companyId);

            if (t == null)
            {
                Log.ForContext("SaleGuid", transactionGuid).Warning("Transaction '{transactionGuid}' was not found in company '{companyId}' to release refund lock.", transactionGuid, companyId);
                return false;
            }

            if (t.RefundingOnDevice.HasValue && t.RefundingOnDevice != deviceId)
            {
                Log.ForContext("SaleGuid", transactionGuid).Warning("Failed to release refund lock for transaction '{transactionGuid}' in company '{companyId}' for device '{deviceId}'. Transaction is reserved for another device '{reservedForDeviceId}'.", transactionGuid, companyId, deviceId, t.RefundingOnDevice);

                return false;
            }

            t.RefundReservationExpiration = null;
            t.RefundingOnDevice = null;

            await _dataAccess.Update(t.ToL(), companyId);

            Log.Information("Refund lock was released for transaction '{transactionGuid}' in company '{companyId}'.", transactionGuid, companyId);

            return true;
        }

        /// <summary>
        /// Follows the same pattern as the refund reservation, but with the restore fields and
        /// _reserveRestoreLock. The returned ticket is deserialized from the JSON already loaded
        /// rather than read again.
        /// </summary>
        public async Task<TransactionReservationResult> ReservePosTicketForRestore(int companyId, int deviceId, Guid transactionGuid)
        {
            await _reserveRestoreLock.WaitAsync();

            try
            {
                StopWatchHelper.CreateAndStart();

                var transaction = await _dataAccess.Get(transactionGuid, companyId);

                if (transaction.IsRestoreReservationPossible(deviceId))
                {
                    transaction.RestoreReservationExpiration = SqlDateTime.MaxValue.Value;
                    transaction.RestoringOnDevice = deviceId;
                }
                else
                {
                    Log.Warning("Transaction '{transactionGuid}' in company '{companyId}' is already restored on another device '{reservedForDeviceId}'.", transaction.Guid,
                        companyId, transaction.RestoringOnDevice);

                    return new TransactionReservationResult { Status = PosTicketReservationEnum.AlreadyReserved };
                }

                await _dataAccess.Update(transaction, companyId);

                Log.Information("Transaction '{transactionGuid}' is reserved for device {deviceId} for restore.", transactionGuid, deviceId);

                return new TransactionReservationResult { Status = PosTicketReservationEnum.Reserved, PosTicket = GenericExtensions.Deserialize<PosTicket>(transaction.PosTicketJson) };
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to reserve transaction '{transactionGuid}' in company '{companyId}' for restore for device '{deviceId}'", transactionGuid, companyId, deviceId);

                return TransactionReservationResult.Failed;
            }
            finally
            {
                _reserveRestoreLock.Release();
            }
        }

        /// <summary>
        /// All or nothing over the batch: any finished transaction returns Failed, and any one not
        /// reservable by this device returns AlreadyReserved, both before anything is written.
        /// </summary>
        public async Task<TransactionReservationResult> ReservePosTicketsForRestore(IEnumerable<PosTicketReservation> reservations, int companyId, int deviceId)
        {
            await _reserveRestoreLock.WaitAsync();
  
            try
            {
                StopWatchHelper.CreateAndStart();

                // Guids are deduplicated before the lookup. A guid with no stored transaction
                // yields no entry, so only the transactions found are checked.
                var transactions = (await _dataAccess.Get(reservations.Select(s => s.TransactionGuid).Distinct(), companyId)).ToList();

                if (transactions.Any(s => s.IsFinished))
                {
                    var t = transactions.FirstOrDefault(s => s.IsFinished);
                    Log.Warning("Transaction '{transactionGuid}' in company '{companyId}' is finished. Could not be restored.", t.Guid, companyId);

                    return new TransactionReservationResult { Status = PosTicketReservationEnum.Failed };
                }

                reservations.ToDictionary(s => s.TransactionGuid);

                // Fields set on earlier items in this loop are not persisted if a later item
                // returns AlreadyReserved, because Update runs only after the loop.
                foreach (var transaction in transactions)
                {
                    if (transaction.IsRestoreReservationPossible(deviceId))
                    {
                        transaction.RestoreReservationExpiration = SqlDateTime.MaxValue.Value;
                        transaction.RestoringOnDevice = deviceId;
                    }
                    else
                    {
                        Log.Information("Transaction '{transactionGuid}' in company '{companyId}' is already restored on another device '{reservedForDeviceId}'.", 
                            transaction.Guid, companyId, transaction.RestoringOnDevice);

                        return new TransactionReservationResult { Status = PosTicketReservationEnum.AlreadyReserved };
                    }
                }

                // One Update call writes every reserved transaction.
                await _dataAccess.Update(transactions, companyId);

                Log.Information("Transactions '{transactionGuids}' are reserved for device {deviceId} for restore.", 
                    transactions.Select(s => s.Guid), deviceId);

                var result = new TransactionReservationResult
                {
                    Status = PosTicketReservationEnum.Reserved
                };

                // Only the first reservation's ticket is returned. With no reservations, First()
                // throws and the catch returns Failed.
                result.PosTicket = (await GetTransactionByGuid(companyId, reservations.First().TransactionGuid))?.PosTicket;

                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to reserve transactions '{transactionGuids}' in company '{companyId}' for restore for device '{deviceId}'",
                    reservations.Select(s => s.TransactionGuid), companyId, deviceId);

                return new TransactionReservationResult { Status = PosTicketReservationEnum.Failed };
            }
            finally
            {
                _reserveRestoreLock.Release();
            }
        }

        /// <summary>
        /// Takes no semaphore. Unlike ReleasePosTicketRefundLock, it also refuses a transaction
        /// with no restore reservation, because a null RestoringOnDevice never equals deviceId.
        /// </summary>
        public async Task<bool> ReleasePosTicketRestoreLock(int companyId, int deviceId, Guid transactionGuid)
        {
            TransactionStorageItem t = await _dataAccess.Get(transactionGuid, companyId);

            if (t == null)
            {
                Log.ForContext("SaleGuid", transactionGuid).Warning("Transaction '{transactionGuid}' was not found in company '{companyId}' to release restore lock.", transactionGuid, companyId);
                return false;
            }

            if (t.RestoringOnDevice != deviceId)
            {
                Log.ForContext("SaleGuid", transactionGuid).Warning("Failed to release restore lock for transaction '{transactionGuid}' in company '{companyId}' for device '{deviceId}'. Transaction is reserved for another device '{reservedForDeviceId}'.", transactionGuid, companyId, deviceId, t.RestoringOnDevice);

                return false;
            }
                
            t.RestoreReservationExpiration = null;
            t.RestoringOnDevice = null;

            await _dataAccess.Update(t.ToL(), companyId);

            Log.ForContext("SaleGuid", transactionGuid).Information("Restore lock released for transaction '{transactionGuid}' in company '{companyId}' for device '{deviceId}'.", transactionGuid, companyId, deviceId);

            return true;
        }

        public async Task<IEnumerable<TransactionStorageItem>> GetCustomerTransactions(int companyId, string customerReference)
        {
            return await _dataAccess.GetCustomerTransactions(customerReference, companyId);
        }

        public async Task<TransactionStorageItem> GetTransactionByGuid(int companyId, Guid guid)
        {
            return await _dataAccess.Get(guid, companyId);
        }

        public async Task<IEnumerable<TransactionStorageItem>> GetTransactions(int companyId, DateTime date)
        {
            return await _dataAccess.GetTransactions(companyId, date);
        }

        /// <summary>
        /// Deletes the unfinished tickets that this ticket lists as merged, after checking that
        /// each is either unreserved for restore or reserved by this device. Finished merged
        /// tickets are left in place. If another device holds any of them, it throws before
        /// deleting anything.
        /// </summary>
        private async Task RemoveMergedPosTickets(int companyId, PosTicketRoot posTicketRoot, int deviceId)
        {
            var mergeInfo = posTicketRoot.GetMergeInfo();

            var mergedTransactions = (await _dataAccess.Get(mergeInfo.Select(s => s.Guid), companyId)).Where(s => !s.IsFinished);

            // All is true on an empty set, so a ticket with no unfinished merged tickets always
            // passes.
            if (!mergedTransactions.All(s => s.RestoringOnDevice == deviceId || !s.RestoringOnDevice.HasValue))
            {
                throw new TicketStorageException($"Merged tickets ({string.Join(",", mergeInfo.Select(s => s.Guid.ToString()))} are not reserved for the given device '{deviceId}'");
            }

            // Remove gets only the filtered unfinished guids, which may be none when every merged
            // ticket is finished.
            if (mergeInfo.Any())
            {
                await _dataAccess.Remove(mergedTransactions.Select(s => s.Guid), companyId);
            }
        }

        /// <summary>
        /// This method is recursive. It returns the parent pos ticket and child pos tickets combined.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="td"></param>
        /// <returns></returns>
        private async Task<PosTicket> GetTransactionsForRefund(int companyId, TransactionStorageItem td)
        {
            // The recursion climbs to the root first. Example with root A, child B and grandchild
            // C: C calls for B and B calls for A. A returns Combine(A, null), B returns
            // Combine(that, B), and C returns Combine(that, C), so tickets are folded root first.
            PosTicket combinedParent = null;

            if (td.ParentTransactionGuid.HasValue)
            {
                var parentTd = await _dataAccess.Get(td.ParentTransactionGuid.Value, companyId);

                combinedParent = await GetTransactionsForRefund(companyId, parentTd);
            } 

            // The root is passed alone, with null as the second ticket. Every other level passes
            // the combined ancestors first and its own ticket second.
            if (!td.ParentTransactionGuid.HasValue)
            {
                combinedParent = CombinePosTicketsService.CombinePosTicketWithParent(td.PosTicket, null);
            } else
            {
                combinedParent = CombinePosTicketsService.CombinePosTicketWithParent(combinedParent, td.PosTicket);
            }
            

            return combinedParent;
        }

        /// <summary>
        /// Both branches require the saved transaction to be unfinished, and together they cover
        /// either state of the incoming ticket, so the result equals !transaction.IsFinished.
        /// </summary>
        private bool IsOnHoldTicket(PosTicketRoot posTicketRoot, TransactionStorageItem transaction)
        {
            //OnHold not finished, ticket is finished and saved transaction is not finished, ticket is not finished and saved transaction is not finished
            return posTicketRoot.IsFinished && !transaction.IsFinished || !posTicketRoot.IsFinished && !transaction.IsFinished;
        }

        public async Task<bool> Exists(Guid guid, int companyId)
        {
            return await _dataAccess.Exists(guid, companyId);
        }
    }
}
