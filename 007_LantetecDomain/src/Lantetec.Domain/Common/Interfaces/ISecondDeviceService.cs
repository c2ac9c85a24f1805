/*
 * Drives a second device asynchronously: query its active page, switch to the main or sale page,
 * and send a sale along with a localizer. Each call returns a string.
 */
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface ISecondDeviceService
    {
        Task<string> GetActivePageAsync();
        Task<string> ShowMainPageAsync();
        Task<string> ShowSalePageAsync();
        Task<string> SendSaleAsync(Sale sale, ILocalizer localizer);
    }
}
