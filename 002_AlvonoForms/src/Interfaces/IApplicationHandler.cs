using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    /// <summary>
    /// Interface for open other applications
    /// </summary>
    public interface IApplicationHandler
    {
        /// <summary>
        /// Open Journal app
        /// </summary>
        /// <returns></returns>
        Task<bool> OpenJournalAsync();
        /// <summary>
        /// Open Validation and boarding app
        /// </summary>
        /// <returns></returns>
        Task<bool> OpenValidationAndBoardingAsync();
        /// <summary>
        /// Open Order management app
        /// </summary>
        /// <returns></returns>
        Task<bool> OpenOrderManagementAsync();
        /// <summary>
        /// Open Lantetec app
        /// </summary>
        /// <param name="lantetecPackageName"></param>
        /// <returns></returns>
        Task<bool> OpenLantetecAsync(string lantetecPackageName);
    }
}
