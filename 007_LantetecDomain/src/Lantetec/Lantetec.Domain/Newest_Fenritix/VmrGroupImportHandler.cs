/*
 * Imports VmrGroup records through the override points of BaseImportHandler, and keeps each
 * group's VmrRate rows in step with the incoming data. Every insert or update, single or bulk,
 * first replaces the group's stored rates and then writes the group itself. A group counts as
 * existing when any stored group has the same VmrGroupId.
 */
using System.Collections.Generic;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class VmrGroupImportHandler : BaseImportHandler<VmrGroup>, IVmrGroupImportHandler
    {
        /// <summary>
        /// Rate repository used only to replace the rates belonging to a group; the group itself
        /// goes through the inherited _repository.
        /// </summary>
        private readonly IRepository<VmrRate> _rateRepository;
        public VmrGroupImportHandler(IGlobalState globalState, ILogService logService,
            IRepository<VmrGroup> repository,
            IRepository<VmrRate> rateRepository,
            IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
            _rateRepository = rateRepository;
        }

        /// <summary>
        /// Replaces rather than merges. All stored rates with this VmrGroupId are deleted, then the
        /// group's own list is added. A group with a null VmrRates therefore ends up with no rates
        /// at all.
        /// </summary>
        private void UpdateVmrGroupInDb(VmrGroup vmrGroup)
        {
            // remove old vmrgroups rates
            _rateRepository.DeleteList(_rateRepository.GetAll(s => s.VmrGroupId == vmrGroup.VmrGroupId));
            
            // add new rates
            if (vmrGroup.VmrRates != null)
                _rateRepository.AddList(vmrGroup.VmrRates);
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.VmrGroup;
        }

        protected override bool Exist(VmrGroup item)
        {
            return _repository.Any(s => s.VmrGroupId == item.VmrGroupId);
        }

        /// <summary>
        /// Each group's rates are replaced one group at a time before all groups are added in a
        /// single AddList call, whose result is returned as the count.
        /// </summary>
        protected override int BulkInsert(List<VmrGroup> vmrGroups)
        {
            foreach (var group in vmrGroups)
            {
                UpdateVmrGroupInDb(group);
            }
            return _repository.AddList(vmrGroups);
        }

        protected override int SingleInsert(VmrGroup vmrGroup)
        {
            UpdateVmrGroupInDb(vmrGroup);
            // Counts 1 when the repository hands back an entity and 0 when Add returns null.
            return _repository.Add(vmrGroup) == null ? 0 : 1;
        }

        protected override int BulkUpdate(List<VmrGroup> vmrGroups)
        {
            foreach (var group in vmrGroups)
            {
                UpdateVmrGroupInDb(group);
            }
            // As in BulkInsert, the rates are already replaced before the groups are updated in
            // one call.
            return _repository.UpdateList(vmrGroups);
        }

        protected override int SingleUpdate(VmrGroup vmrGroup)
        {
            
            UpdateVmrGroupInDb(vmrGroup);
            return _repository.Update(vmrGroup) == null ? 0 : 1;
        }
    }
}
