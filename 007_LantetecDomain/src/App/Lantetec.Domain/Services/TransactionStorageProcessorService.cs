/*
 * Exports stored transactions to the sync web API as the per-item callback of the base
 * TransactionProcessService, whose TryExecuteAsync gets the company id. Each transaction is logged
 * in full as JSON, refund tickets are marked offline, and the ticket is exported. Only after
 * Export returns is it flagged IsExported and written back to storage. An exception from Export
 * therefore leaves the stored item unflagged.
 */
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Sync;
using Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Services;

namespace Lantetec.Domain.Services
{
    public class TransactionStorageProcessorService : TransactionProcessService
    {
        private readonly IGlobalState _globalState;
        private readonly ISyncWebApi _syncWebApi;
        private readonly ILogService _logger;

        public TransactionStorageProcessorService(IGlobalState globalState, ITransactionProcessorStateStorage stateStorage, ITransactionStorage transactionStorage, ISyncWebApi syncWebApi, ILogService logger) : base(stateStorage, transactionStorage)
        {
            _globalState = globalState;
            _syncWebApi = syncWebApi;
            _logger = logger;
        }

        public override async Task Process() => await base.TryExecuteAsync(nameof(ITransactionProcessService), _globalState.CompanyId, SynchronizeTransactions);

        private async Task SynchronizeTransactions(TransactionStorageItem transaction)
        {
            _logger.Information<TransactionStorageProcessorService>(this, $"START Process transaction {transaction.Guid}");
            _logger.Information<TransactionStorageProcessorService>(this, JsonConvert.SerializeObject(transaction));
            
            if (transaction.IsRefundTicket)
            {
                // The refund info is marked Offline before export, so the exported ticket carries
                // the flag.
                transaction.PosTicket.GetFirstOfType<Alvono.Base.PosTicket.PosTicketRefundInfo>().Offline = true;
            }

            await _syncWebApi.Export(new ExportRequest {PosTicket = transaction.PosTicket});

            transaction.IsExported = true;

            // Persists the IsExported flag under the same company id used to process the
            // transaction.
            await _transactionStorage.Update(transaction.ToL(), _globalState.CompanyId);
            _logger.Information<TransactionStorageProcessorService>(this, $"FINISH Process transaction {transaction.Guid}");
        }
    }
}
