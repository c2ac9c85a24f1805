/*
 * Declares cash drawer operations: preparing with a log service, opening with a boolean result,
 * and reading an integer of open times.
 */
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;

namespace Lantetec.Domain.Interfaces
{
    public interface ICashDrawerService
    {
        Task<bool> OpenDrawer();
        Task PrepareDrawerAsync(ILogService logService);
        int GetOpenDrawerTimes();
    }
}
