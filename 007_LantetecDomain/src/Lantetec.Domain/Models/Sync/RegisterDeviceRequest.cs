using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class RegisterDeviceRequest : IRegisterDeviceRequest
    {
        public string Code { get; set; }
        public string DeviceId { get; set; }
    }
}
