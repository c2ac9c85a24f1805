/*
 * Contract for running transaction processing as one asynchronous, parameterless step.
 */
using System.Threading.Tasks;

namespace Lantetec.Ticketstorage.Interfaces
{
    public interface ITransactionProcessService
    {
        Task Process();
    }
}
