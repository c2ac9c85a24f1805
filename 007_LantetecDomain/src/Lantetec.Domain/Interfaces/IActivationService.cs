/*
 * Declares a synchronous call that returns the device registration result.
 */
using Lantetec.Domain.Models.Sync;

namespace Lantetec.Domain.Interfaces
{
    public interface IActivationService
    {
        RegisterDeviceResult GetRegistration();
    }
}
