/*
 * Device registration request whose Query property builds a query string from the device details
 * plus a fixed device type.
 */
using System;
using Alvono.Base.Base.Enums;

namespace Lantetec.Domain.Sync
{
    public class RegisterDeviceRequest
    {
        public string Code { get; set; }
        public string DeviceId { get; set; }
        public string Vendor { get; set; }
        public string SerialNumber { get; set; }
        public string OperatingSystem { get; set; }
        public string Platform { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// Only vendor, serial number, operating system, platform and model go into the query, with
        /// the fixed DeviceTypeEnum.Lantetec value in front; Code and DeviceId are left out.
        /// </summary>
        public string Query { get { return $"?deviceType={DeviceTypeEnum.Lantetec}&vendor={Vendor}&serialNumber={SerialNumber}&operatingSystem={OperatingSystem}&platform={Platform}&model={Model}"; } }
    }
}
