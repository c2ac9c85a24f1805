/*
 * Imports device menu configurations, identified by DeviceId instead of their own id. Inserts skip
 * any device that already has a configuration, and bulk inserts go through the same check one item
 * at a time. Updates replace the configuration by deleting every stored one for the DeviceId and
 * inserting the new one. Deletes treat each incoming key as a DeviceId and remove all
 * configurations for that device.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class DeviceMenuConfigurationImportHandler : BaseImportHandler<DeviceMenuConfiguration>, IDeviceMenuConfigurationImportHandler
    {
        public DeviceMenuConfigurationImportHandler(IGlobalState globalState, ILogService logService, IRepository<DeviceMenuConfiguration> repository, IRepository<FailedImportRecord> failedImportRepository) 
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.DeviceMenuConfiguration;
        }

        protected override bool Exist(DeviceMenuConfiguration item)
        {
            return _repository.Any(s => s.DeviceId == item.DeviceId);
        }

        /// <summary>
        /// Loops over SingleInsert so that even an initial import, which skips Exist in the base
        /// class, still skips devices that already have a configuration.
        /// </summary>
        protected override int BulkInsert(List<DeviceMenuConfiguration> deviceMenuConfigurations)
        {
            int rowsAffected = 0;
            foreach (DeviceMenuConfiguration deviceMenuConfiguration in deviceMenuConfigurations)
            {
                rowsAffected += SingleInsert(deviceMenuConfiguration);
            }

            return rowsAffected;
        }

        protected override int SingleInsert(DeviceMenuConfiguration deviceMenuConfiguration)
        {
            int rowsAffected = 0;

            // A device that already has a configuration gives 0 rows and no write.
            if (Exist(deviceMenuConfiguration))
            {
                return rowsAffected;
            }

            var result = _repository.Add(deviceMenuConfiguration);
            rowsAffected += (result == null) ? 0 : 1;

            return rowsAffected;
        }
        protected override int BulkUpdate(List<DeviceMenuConfiguration> deviceMenuConfigurations)
        {
            int rowsAffected = 0;

            foreach (var dmc in deviceMenuConfigurations)
            {
                // The DeleteList count and the insert count are added together. A device with two
                // stored configurations and a new one inserted gives DeleteList's result plus 1.
                rowsAffected += _repository.DeleteList(_repository.GetAll(x => x.DeviceId == dmc.DeviceId));
                // After the delete, Exist is expected to be false for this DeviceId, so
                // SingleInsert goes on to add the new configuration.
                rowsAffected += SingleInsert(dmc);
            }
            return rowsAffected;
        }

        protected override int SingleUpdate(DeviceMenuConfiguration deviceMenuConfiguration)
        {
            int rowsAffected = 0;
            // Same replace as the bulk path, for one configuration: delete by DeviceId, then
            // insert.
            rowsAffected += _repository.DeleteList(_repository.GetAll(x => x.DeviceId == deviceMenuConfiguration.DeviceId));
            rowsAffected += SingleInsert(deviceMenuConfiguration);

            return rowsAffected;
        }

        /// <summary>
        /// The ids from HandleDelete are matched against DeviceId, not against a configuration's
        /// own key.
        /// </summary>
        protected override int BulkDelete(List<long> deviceIds)
        {
            int rowsAffected = 0;
            foreach (long deviceId in deviceIds)
            {
                rowsAffected += _repository.DeleteList(_repository.GetAll(x => x.DeviceId == deviceId));
            }

            return rowsAffected;
        }

        protected override int SingleDelete(long deviceId)
        {
            int rowsAffected = 0;
            rowsAffected += _repository.DeleteList(_repository.GetAll(x => x.DeviceId == deviceId));

            return rowsAffected;
        }
    }
}
