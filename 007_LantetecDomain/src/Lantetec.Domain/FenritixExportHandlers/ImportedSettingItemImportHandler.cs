/*
 * Imports device settings as key/value rows, taken from the most recent settings-overview export
 * that belongs to the current device. GetItems unpacks that export's JSON into items. The write
 * hooks treat the table as a single snapshot: bulk insert and both deletes clear every row, and a
 * single update replaces the rows that share a key. Exist always reports an item as absent.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Enums;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class ImportedSettingItemImportHandler : BaseImportHandler<ImportedSettingItem>, IImportedSettingItemImportHandler
    {
        public ImportedSettingItemImportHandler(IGlobalState globalState,
                                                ILogService logService,
                                                IRepository<ImportedSettingItem> repository,
                                                IRepository<FailedImportRecord> failedImportRepository
                                               ) : base(globalState,
                                                        logService,
                                                        repository,
                                                        failedImportRepository
                                                       )
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.DeviceSettingOverview;
        }

        /// <summary>
        /// Returning false means no stored setting is ever reported as already present.
        /// </summary>
        protected override bool Exist(ImportedSettingItem item)
        {
            return false;
        }

        /// <summary>
        /// Filters the exports by type and by GlobalState.DeviceId and keeps only the last match;
        /// with exports A, B and C for this device in that order, only C is read. When nothing
        /// matches, the result is an empty list.
        /// </summary>
        protected override List<ImportedSettingItem> GetItems(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            var latestExport = fenritixExports
                                .FilterByType(GetFenritixExportRecordType())
                                .FilterByDeviceId(GlobalState.DeviceId)
                                .LastOrDefault();
            var items = new List<ImportedSettingItem>();
            try
            {
                if (latestExport != null)
                {
                    // BosRecordData holds a DeviceSettingOverviewRexDto, and each of its
                    // DeviceSettingOverviewItems becomes one item with the same Key and Value.
                    var settingItems = JsonConvert.DeserializeObject<DeviceSettingOverviewRexDto>(latestExport.BosRecordData).DeviceSettingOverviewItems;
                    foreach (var settingItem in settingItems)
                    {
                        items.Add(new ImportedSettingItem
                        {
                            Key = settingItem.Key,
                            Value = settingItem.Value
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception during parsing or mapping is recorded as a failed import with
                // action None; any items added before the exception stay in the returned list.
                LogFailedImportRecord(latestExport.BosRecordData, latestExport.BosRecordKey, ex, lastImportedId, ImportActionEnum.None);
            }
            return items;
        }

        /// <summary>
        /// Clears every stored setting first so the table holds only the newest snapshot, then
        /// hands the list to the base insert.
        /// </summary>
        protected override int BulkInsert(List<ImportedSettingItem> items)
        {
            _repository.DeleteAll();
            return base.BulkInsert(items);
        }

        protected override int BulkUpdate(List<ImportedSettingItem> importedSettingItems)
        {
            return _repository.UpdateList(importedSettingItems);
        }

        /// <summary>
        /// Deletes all rows with the incoming Key and then adds the item, so that key ends with
        /// exactly one row; returns 1 when Add gives a non-null result, else 0.
        /// </summary>
        protected override int SingleUpdate(ImportedSettingItem importedSettingItem)
        {
            _repository.DeleteList(_repository.GetAll(x => x.Key == importedSettingItem.Key));
            return _repository.Add(importedSettingItem) is null ? 0 : 1;
        }

        /// <summary>
        /// The ids are ignored; both delete hooks remove every stored setting and return what
        /// DeleteAll reports.
        /// </summary>
        protected override int BulkDelete(List<long> deviceIds)
        {
            return _repository.DeleteAll();
        }

        protected override int SingleDelete(long deviceId)
        {
            return _repository.DeleteAll();
        }
    }
}
