using System.Linq;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>The network receipt printer of the device: the device row that the device's ExternalPrinterId names, at "ip[:port]" (port 9100 when none is given).</summary>
    public class ExternalPrinterManagerService : IExternalPrinterManagerService
    {
        private readonly IGlobalState _globalState;
        private readonly IRepository<Device> _deviceRepository;

        public ExternalPrinterManagerService(IGlobalState globalState, IRepository<Device> deviceRepository)
        {
            _globalState = globalState;
            _deviceRepository = deviceRepository;
        }

        public (string PrinterIpAdress, int PrinterPort) GetPrinterConfiguration()
        {
            var address = _deviceRepository.GetAll(d => d.Id == _globalState.ExternalPrinterId).FirstOrDefault()?.IpAddress;
            if (string.IsNullOrEmpty(address))
            {
                return (null, 0);
            }
            var parts = address.Split(':');
            return (parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 9100);
        }
    }
}
