/*
 * Reports no device registration: GetRegistration returns null on every call.
 */
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;

namespace Alvono.Forms.UWP
{
    public class UwpActivationService : IActivationService
    {
       public RegisterDeviceResult GetRegistration()
       {
            return null;
       }
    }
}
