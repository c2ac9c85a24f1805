/*
 * Device registration request whose Query property builds the URL query string.
 */
using Alvono.Base.Base.Enums;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class RegisterDeviceRequest : IRegisterDeviceRequest
    {
        public string Code { get; set; }
        public string DeviceId { get; set; }
        public string Vendor { get; set; }
        public string SerialNumber { get; set; }
        public string OperatingSystem { get; set; }
        public string Platform { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// Values go in unescaped, so a space or '&amp;' in Model reaches the URL as is; Code and
        /// DeviceId are not included.
        /// </summary>
        public string Query { get { return $"?deviceType={DeviceTypeEnum.Lantetec}&vendor={Vendor}&serialNumber={SerialNumber}&operatingSystem={OperatingSystem}&platform={Platform}&model={Model}"; } }
    }
}
