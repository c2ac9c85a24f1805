/*
 * One pin pad integration. StartPaymentProcess and Reprint return EftPaymentResult asynchronously,
 * and ProcessPaymentResult takes a raw response string. The request result code and the service
 * name are settable.
 */
using System.Threading.Tasks;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Interfaces
{
    public interface IPinPadService
    {
        string ResultAttributeName { get; }
        int RequestResultCode { get; set; }
        string PinPadServiceName { get; set; }
        Task<EftPaymentResult> StartPaymentProcess(EftPaymentRequest request);
        void ProcessPaymentResult(string response);
        Task<EftPaymentResult> Reprint();
    }
}
