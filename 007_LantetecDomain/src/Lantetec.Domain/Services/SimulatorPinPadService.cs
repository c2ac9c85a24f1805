/*
 * Pin-pad service that hands payments to an IPinpadSimulator instead of a terminal.
 * StartPaymentProcess stores the request and pays through the simulator, and both Reprint
 * overloads replay that stored request. Balance and status calls return fixed results, and result
 * processing and Dispose do nothing.
 */
using System.Threading.Tasks;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services
{
    public class SimulatorPinPadService : IPinPadService
    {
        /// <summary>
        /// Set only by StartPaymentProcess; a reprint before any payment passes null to the
        /// simulator.
        /// </summary>
        EftPaymentRequest _request;
        public string ResultAttributeName => "Simulator";

        public int RequestResultCode { get; set; }

        public string PinPadServiceName { get; set; } = "Simulator";

        private readonly IPinpadSimulator _pinpadSimulator;


        public SimulatorPinPadService(IPinpadSimulator pinpadSimulator)
        {
            _pinpadSimulator = pinpadSimulator;
        }
        /// <summary>
        /// Always reports a result without error and does not involve the simulator.
        /// </summary>
        public Task<EftPaymentResult> BalanceAsync(string config)
        {
            return Task.FromResult(new EftPaymentResult { HasError = false });
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public Task<bool> GetTransationStatus()
        {
            return Task.FromResult(true);
        }

        public void ProcessPaymentResult(string response)
        {
        }

        /// <summary>
        /// A reprint is a second simulated payment with the last request, not a stored receipt.
        /// </summary>
        public async Task<EftPaymentResult> Reprint()
        {
            return await _pinpadSimulator.PayAsync(_request);
        }

        /// <summary>
        /// The given request is ignored; the last request from StartPaymentProcess is replayed.
        /// </summary>
        public Task<EftPaymentResult> Reprint(EftPaymentRequest eftPaymentRequest)
        {
            return Reprint();
        }

        public async Task<EftPaymentResult> StartPaymentProcess(EftPaymentRequest request)
        {
            // The request is stored before paying so the Reprint overloads can reuse it.
            _request = request;
            return await _pinpadSimulator.PayAsync(_request);
        }
    }
}
