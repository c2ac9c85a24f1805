/*
 * Declares an asynchronous client where InitAsync takes device ids, a URL and API credentials,
 * IsInitialized reports that state, and SendReceiptAsync sends a POS ticket.
 */
using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.Interfaces
{
    public interface IFiskalyService
    {
        bool IsInitialized { get; }
        Task<bool> InitAsync(string deviceGuid, string deviceId, string url, string apiKey, string apiSecret);
        Task<FiskalyResult> SendReceiptAsync(PosTicket posTicket);
    }
}
