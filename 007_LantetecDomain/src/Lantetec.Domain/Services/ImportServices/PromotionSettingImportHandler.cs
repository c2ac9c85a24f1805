/*
 * Imports promotion settings keyed by Id through the shared import base. Before every insert or
 * update, in both single and bulk paths, a private helper looks up the stored setting with the
 * same Id. When one exists, the helper deletes it and adds the incoming one in its place. The
 * usual repository add or update then runs on the same object.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using Serilog;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class PromotionSettingImportHandler : BaseImportHandler<PromotionSetting>, IPromotionSettingImportHandler
    {
        
        public PromotionSettingImportHandler(
            IGlobalState globalState, 
            ILogService logService, 
            IRepository<PromotionSetting> repository,
            IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.PromotionSetting;
        }
        
        /// <summary>
        /// Replaces a stored setting by delete-then-add when one with the same Id is found; when
        /// none is found it does nothing, leaving the caller's add or update to write the setting.
        /// </summary>
        private void UpdatePromotionSettings(PromotionSetting setting)
        {
            // The as cast yields null if Find returns something that is not a PromotionSetting,
            // which is treated the same as not found.
            var existingPromotionSetting = _repository.Find(setting.Id) as PromotionSetting;
            
            if (existingPromotionSetting != null)
            {
                _repository.Delete(existingPromotionSetting);
                _repository.Add(setting);
            }
        }
        
        protected override bool Exist(PromotionSetting item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }

        /// <summary>
        /// Each setting passes through the replace step first, then the whole list is added; the
        /// returned value is whatever AddList reports.
        /// </summary>
        protected override int BulkInsert(List<PromotionSetting> promotionSettings)
        {
            foreach (var setting in promotionSettings)
            {
                UpdatePromotionSettings(setting);
            }
            
            return _repository.AddList(promotionSettings);
        }

        protected override int SingleInsert(PromotionSetting promotionSetting)
        {
            UpdatePromotionSettings(promotionSetting);
            
            if (_repository.Add(promotionSetting) != null)
            {
                return 1;
            }
            
            return 0;
        }

        protected override int BulkUpdate(List<PromotionSetting> promotionSettings)
        {
            // Same replace step per setting as the insert path, followed by UpdateList on the full
            // list.
            foreach (var setting in promotionSettings)
            {
                UpdatePromotionSettings(setting);
            }
            
            return _repository.UpdateList(promotionSettings);
        }

        protected override int SingleUpdate(PromotionSetting promotionSetting)
        {
            UpdatePromotionSettings(promotionSetting);
            
            if (_repository.Update(promotionSetting) != null)
            {
                return 1;
            }
            
            return 0;
        }
    }
}
