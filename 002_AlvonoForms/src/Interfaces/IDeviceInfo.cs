/*
 * Exposes the device model and platform as read-only strings.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IDeviceInfo
    {
        string Model { get; }
        string Platform { get; }
    }
}
