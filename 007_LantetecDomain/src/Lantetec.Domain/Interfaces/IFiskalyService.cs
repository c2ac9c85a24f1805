using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.Interfaces
{
    public interface IFiskalyService
    {
        bool IsInitialized { get; }
        bool Init(string deviceGuid, string deviceId, string url, string apiKey, string apiSecret);
        FiskalyResult SendReceipt(PosTicket posTicket);
    }
}
