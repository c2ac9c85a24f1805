using System.Linq;
using Alvono.Forms.Interfaces;
using Alvono.SaleEngine.Services;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>The network receipt printer of the device: the device row that the device's ExternalPrinterId names, at "ip:port" (read as the kitchen printers' addresses are).</summary>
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
            return IpFormatService.ParseIpPort(address).ToValueTuple();
        }
    }
}
