/*
 * Forwards both insert-or-update and delete batches unchanged to the device import handler, the
 * only handler it calls. That handler reads User records from the same batch as well as Device
 * records.
 */
using KitchenScreen.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Sync;

namespace KitchenScreen.Services
{
    public class FenritixExportService : IFenritixExportService
    {
        private readonly IDeviceImportHandler _deviceImportHandler;

        public FenritixExportService(IDeviceImportHandler deviceImportHandler)
        {
            _deviceImportHandler = deviceImportHandler;
        }

        public async Task ProcessInsertOrUpdateRecords(List<ImportResultItem> fenritixExports, long lastImportedId)
        {
            await _deviceImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId);
        }

        public async Task ProcessDeleteRecords(List<ImportResultItem> fenritixExports, long lastImportedId)
        {
            await _deviceImportHandler.HandleDelete(fenritixExports, lastImportedId);
        }
    }
}
