/*
 * Request naming a company together with the device user it concerns.
 */
using System.ComponentModel.DataAnnotations;

namespace Lantetec.Domain.Mobile
{
    public class LoggedAsRequest
    {
        public string CompanyId { get; set; }
        public DeviceUser User { get; set; }
    }
}
