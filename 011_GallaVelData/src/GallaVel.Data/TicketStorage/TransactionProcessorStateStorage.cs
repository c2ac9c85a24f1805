/*
 * Persists a named processor's last processed key through IPosTicketProcessorStateRepository. Rows
 * are looked up by processor name alone. Get ignores its companyId argument and fills CompanyId
 * from the global state instead. Create and Update each build a new PosTicketProcessorState from
 * the given state and return completed tasks.
 */
using Alvono.Base;
using Alvono.Base.Extensions;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Interfaces;

namespace GallaVel.Data.TicketStorage
{
    public class TransactionProcessorStateStorage : ITransactionProcessorStateStorage
    {
        private readonly IPosTicketProcessorStateRepository _stateRepository;
        private readonly IGlobalState _globalState;

        public TransactionProcessorStateStorage(IPosTicketProcessorStateRepository stateRepository, IGlobalState globalState)
        {
            _stateRepository = stateRepository;
            _globalState = globalState;
        }

        public Task Create(TransactionProcessorState? state)
        {
            // LastProcessedKey is narrowed to int for storage.
            _stateRepository.Add(new PosTicketProcessorState()
            {
                LastPosTicketRecordId = (int)state.LastProcessedKey,
                ProcessorName = state.ProcessorName,
            });
            return Task.CompletedTask;
        }

        public Task<TransactionProcessorState?> Get(string name, int companyId)
        {
            var state = _stateRepository.Get(name);
            TransactionProcessorState processorState = null;

            if(state != null)
            {
                processorState = new TransactionProcessorState()
                {
                    CompanyId = _globalState.CompanyId,
                    LastProcessedKey = state.LastPosTicketRecordId,
                    ProcessorName = state.ProcessorName,
                };
            }

            // Holds null when no row exists for the name.
            return processorState.ToTask();
        }

        public Task Update(TransactionProcessorState state)
        {
            // Passes a new object carrying only the name and key, not a row read from the
            // repository.
            _stateRepository.Update(new PosTicketProcessorState()
            {
                LastPosTicketRecordId = (int)state.LastProcessedKey,
                ProcessorName = state.ProcessorName,
            });
            return Task.CompletedTask;
        }
    }
}
