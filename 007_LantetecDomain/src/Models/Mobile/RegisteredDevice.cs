/*
 * Describes a device by API key, code and company, along with its users. The constructor starts
 * Users as an empty list rather than null.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Mobile
{
    public class RegisteredDevice
    {
        public RegisteredDevice()
        {
            Users = new List<DeviceUser>();
        }
        public string ApiKey { get; set; }
        public string Code { get; set; }
        public string CompanyId { get; set; }
        public IEnumerable<DeviceUser> Users { get; set; }
    }
}
