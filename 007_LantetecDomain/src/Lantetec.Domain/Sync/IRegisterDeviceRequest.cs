/*
 * Request that holds a code and a device id string for device registration.
 */
namespace Lantetec.Domain.Sync
{
    public interface IRegisterDeviceRequest
    {
        string Code { get; set; }

        string DeviceId { get; set; }
    }
}
