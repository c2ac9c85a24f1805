/*
 * Pairs a user name with its password for a device user.
 */
namespace Lantetec.Domain.Mobile
{
    public class DeviceUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
