/*
 * Runs an asynchronous transaction cleanup.
 */
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface ITransactionCleanupService
    {
		Task CleanupAsync();
    }
}
