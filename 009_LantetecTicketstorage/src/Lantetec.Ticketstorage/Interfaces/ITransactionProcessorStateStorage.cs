/*
 * Persistence contract for named processor state, looked up per company, with separate create and
 * update.
 */
using System.Threading.Tasks;

namespace Lantetec.Ticketstorage.Interfaces
{
    public interface ITransactionProcessorStateStorage
    {
        Task<TransactionProcessorState> Get(string name, int companyId);
        Task Create(TransactionProcessorState state);
        Task Update(TransactionProcessorState state);
    }
}
