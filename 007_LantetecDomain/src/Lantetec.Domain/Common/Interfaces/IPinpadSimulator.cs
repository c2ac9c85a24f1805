using System.Threading.Tasks;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>The simulated card terminal that <see cref="Services.SimulatorPinPadService"/> pays through.</summary>
    public interface IPinpadSimulator
    {
        Task<EftPaymentResult> PayAsync(EftPaymentRequest request);
    }
}
