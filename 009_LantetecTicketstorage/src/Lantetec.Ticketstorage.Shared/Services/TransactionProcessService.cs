/*
 * Base for processors that walk a company's stored transactions and remember how far they got.
 * TryExecuteAsync loads or creates a state keyed by action name and company, then fetches
 * transactions starting from its LastProcessedKey. It runs the action on each one and saves that
 * transaction's Id as the new key after every success. A failure ends the run without advancing
 * the key, so the next call starts from the same point. TryExecute adapts a synchronous action to
 * this loop.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.PosTicket.Enums;
using Serilog;
using Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Interfaces;
using System.Diagnostics;

namespace Lantetec.Ticketstorage.Services
{
    public abstract class TransactionProcessService : ITransactionProcessService
    {
        public abstract Task Process();

        private readonly ITransactionProcessorStateStorage _stateStorage;

        protected readonly ITransactionStorage _transactionStorage;

        public TransactionProcessService(ITransactionProcessorStateStorage stateStorage, ITransactionStorage transactionStorage)
        {
            _stateStorage = stateStorage;
            _transactionStorage = transactionStorage;
        }

        protected async Task TryExecute(string actionName, int companyId, Action<TransactionStorageItem> processingAction)
        {
            // Runs the synchronous action inside the same per-transaction loop, logging once per
            // transaction before calling it.
            await TryExecuteAsync(actionName, companyId, async (posTicket) =>
           {
               Log.Information($"Process {actionName} in company {companyId}");
               processingAction(posTicket);
               await Task.CompletedTask;
           });
        }

        protected async Task TryExecuteAsync(string actionName, int companyId, Func<TransactionStorageItem, Task> processingAction)
        {
            try
            {
                var state = await GetOrCreatePosTicketProcessorState(actionName, companyId);
                var posTickets = await _transactionStorage.GetAllFromId(state.LastProcessedKey, companyId);
                foreach (var transaction in posTickets)
                {
                    try
                    {
                        var sw = Stopwatch.StartNew();
                        await processingAction(transaction);
                        sw.Stop();
                        Log.Information($"Action '{actionName}' ran on transaction {transaction.Guid} in {sw.Elapsed.ToString()}");
                    }
                    catch (Exception ex)
                    {
                        // in the worst case the transaction executors will repeat the same behavior over and over
                        Log.Error(ex, $"Action '{actionName}' failed on transaction {transaction.Guid}");

                        // breaking will keep the queue in a loop executing only the failing ticket. (only if a process faulted and didn't save it's state)
                        break;
                    }
                    // Reached only after the action succeeded. Id must have a value, or Value
                    // throws and the outer handler ends the run. Saving after each item keeps
                    // progress up to the last success if a later step fails.
                    state.LastProcessedKey = transaction.Id.Value;
                    await _stateStorage.Update(state);
                }
            }
            catch (Exception ex)
            {
                // Catches failures from loading state, fetching transactions or saving state,
                // including saves inside the loop, and only logs them, so callers never see an
                // exception.
                Log.Error(ex, $"Action '{actionName}' failed when getting transactions in company {companyId}");
            }
        }

        /// <summary>
        /// A missing state is created with key 0 and persisted before it is returned, so the first
        /// run fetches from key 0.
        /// </summary>
        private async Task<TransactionProcessorState> GetOrCreatePosTicketProcessorState(string actionName, int companyId)
        {
            var processorState = await _stateStorage.Get(actionName, companyId);
            if (processorState == null)
            {
                processorState = new TransactionProcessorState
                {
                    CompanyId = companyId,
                    LastProcessedKey = 0,
                    ProcessorName = actionName
                };

                await _stateStorage.Create(processorState);
            }

            return processorState;
        }
    }
}
