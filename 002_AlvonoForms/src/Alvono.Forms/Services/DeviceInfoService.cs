/*
 * Exposes the device model (Xamarin.Essentials) and runtime platform (Xamarin.Forms), read again
 * on each access.
 */
using Alvono.Forms.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Alvono.Forms.Services
{
    public class DeviceInfoService : IDeviceInfo
    {
        public string Model => DeviceInfo.Model;
        public string Platform => Device.RuntimePlatform;
    }
}
