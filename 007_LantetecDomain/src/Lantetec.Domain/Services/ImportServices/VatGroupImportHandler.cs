/*
 * Imports VAT groups keyed by VatGroupId, each carrying its list of VAT rates in a separate
 * repository. Before any insert or update of a group, in single and bulk paths, a private helper
 * replaces the group's stored rates with the incoming ones. The helper also reloads the item
 * repository's cache when that repository keeps one. The group itself is written afterwards.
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
    public class VatGroupImportHandler : BaseImportHandler<VatGroup>, IVatGroupImportHandler
    {

        #region Private fields

        private readonly IRepository<VatRate> _rateRepository;
        /// <summary>
        /// Held only so its cache can be reloaded after rates change.
        /// </summary>
        private readonly IItemRepository _itemRepository;
        
        #endregion
        
        #region Constructors

        public VatGroupImportHandler(
            IGlobalState globalState,
            ILogService logService,
            IRepository<VatGroup> repository,
            IRepository<VatRate> rateRepository,
            IRepository<FailedImportRecord> failedImportRepository,
            IItemRepository itemRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
            _rateRepository = rateRepository;
            _itemRepository = itemRepository;
        }
        #endregion

        #region Private methods

        private void UpdateVatGroupInDb(VatGroup vatGroup)
        {
            // Rates are matched by VatGroupId, the same key Exist uses, and all are removed first;
            // a group exported with null rates is left with no rates.
            _rateRepository.DeleteList(_rateRepository.GetAll(s => s.VatGroupId == vatGroup.VatGroupId));

            if (vatGroup.VatRates != null)
            {
                _rateRepository.AddList(vatGroup.VatRates);
            }

            // The reload happens only when the item repository implements ICachedRepository, and
            // in bulk paths it runs once per group.
            if (_itemRepository is ICachedRepository cached)
            {
                cached.LoadCache();
            }
        }
        #endregion
        

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.VatGroup;
        }

        protected override bool Exist(VatGroup item)
        {
            return _repository.Any(s => s.VatGroupId == item.VatGroupId);
        }

        protected override int BulkInsert(List<VatGroup> vatGroups)
        {
            foreach (var vatGroup in vatGroups)
            {
                UpdateVatGroupInDb(vatGroup);
            }
            
            // Rates are written before their groups, and the returned count covers groups only.
            return _repository.AddList(vatGroups);
        }

        protected override int SingleInsert(VatGroup vatGroup)
        {
            UpdateVatGroupInDb(vatGroup);
            
            if (_repository.Add(vatGroup) != null)
            {
                return 1;
            }
            
            return 0;
        }

        protected override int BulkUpdate(List<VatGroup> vatGroups)
        {
            foreach (var vatGroup in vatGroups)
            {
                UpdateVatGroupInDb(vatGroup);
            }
            
            return _repository.UpdateList(vatGroups);
        }

        protected override int SingleUpdate(VatGroup vatGroup)
        {
            // Rates are replaced before the group update, so a failed group update still leaves
            // the new rates stored.
            UpdateVatGroupInDb(vatGroup);

            if (_repository.Update(vatGroup) != null)
            {
                return 1;
            }
            
            return 0;
        }
    }
}
