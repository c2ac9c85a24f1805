using System.Threading.Tasks;
using Alvono.Forms.Models;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>Updates the app to the newest version that its installer file names.</summary>
    public interface IUpdater
    {
        Task<UpdateInfo> CheckForUpdatesAsync();
        Task<bool> TryUpdateAsync();
        Task<bool> TryUpdateAsync(UpdateInfo info);
    }
}
