using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.FenritixExportHandlers;
using Lantetec.Domain.Interfaces;

namespace Lantetec.SelfCheckout.Import
{
    /// <summary>The kiosk's device import: the device record fills the global state as on a till (the airport code there
    /// puts the kiosk in airport mode).</summary>
    public class SelfCheckoutDeviceImportHandler : DeviceImportHandler
    {
        public SelfCheckoutDeviceImportHandler(IGlobalState globalState, ILogService logService, IRepository<Device> repository,
            IRepository<FailedImportRecord> failedImportRepository, IGlobalStateConfig globalStateConfig)
            : base(globalState, logService, repository, failedImportRepository, globalStateConfig)
        {
        }
    }
}
