/*
 * Imports receipt configurations, each a tree of configuration, rows and row elements kept in
 * three repositories. GetItems turns only the last exported record of this type into a
 * configuration, copying the logo file content from the export's own model. Inserts write
 * elements, then rows, then the configuration. Updates replace each row's stored elements and the
 * configuration's stored rows with the incoming ones before updating the configuration. Deletes
 * load the stored tree, remove elements, rows and the configuration in that order, and count every
 * removal.
 */
using System;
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
    public class ReceiptConfigurationImportHandler : BaseImportHandler<ReceiptConfiguration>, IReceiptConfigurationImportHandler
    {
        #region Private fields

        /// <summary>
        /// Row and element repositories hold the children of a configuration; every write and
        /// delete path here touches them together with the main repository.
        /// </summary>
        private readonly IRepository<ReceiptConfigurationRow> _rowRepository;
        private readonly IRepository<ReceiptConfigurationElement> _elementRepository;
        
        #endregion

        #region Constructors

        public ReceiptConfigurationImportHandler(
            IGlobalState globalState,
            ILogService logService,
            IRepository<ReceiptConfiguration> repository,
            IRepository<ReceiptConfigurationRow> rowRepository,
            IRepository<ReceiptConfigurationElement> elementRepository,
            IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
            _rowRepository = rowRepository;
            _elementRepository = elementRepository;
        }

        #endregion

        #region Type-specific methods
        
        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.ReceiptConfiguration;
        }

        protected override bool Exist(ReceiptConfiguration item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }

        /// <summary>
        /// Unlike the other handlers, this parses at most one export: if several records of this
        /// type arrive in one batch, all but the last are ignored, and an empty filter yields an
        /// empty list.
        /// </summary>
        protected override List<ReceiptConfiguration> GetItems(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            var items = new List<ReceiptConfiguration>();

            var fenritixExport = fenritixExports.FilterByType(GetFenritixExportRecordType()).LastOrDefault();

            if (fenritixExport != null)
            {
                try
                {
                    
                    // Both models are read from the same JSON; the export-side one is needed only
                    // for its nested logo attachment, whose file content the app model holds as a
                    // flat field.
                    var receiptConfigurationBos = JsonConvert.DeserializeObject<QuabeZo.Shared.Models.ReceiptConfiguration>(fenritixExport.BosRecordData);
                    
                    //Manual mapping here since the model in BOS slightly differ from the one in the app
                    var receiptConfiguration = JsonConvert.DeserializeObject<ReceiptConfiguration>(fenritixExport.BosRecordData);

                    // Without an attachment, LogoFileContent keeps whatever the app-model
                    // deserialization gave it.
                    if (receiptConfigurationBos.LogoFileAttachment != null)
                    {
                        receiptConfiguration.LogoFileContent = receiptConfigurationBos.LogoFileAttachment.FileContent;
                    }
                    
                    items.Add(receiptConfiguration);
                }
                catch (Exception ex)
                {
                    // A parse failure is recorded with the raw data, key and last imported id, and
                    // the method returns an empty list rather than throwing.
                    LogFailedImportRecord(fenritixExport.BosRecordData, fenritixExport.BosRecordKey, ex, lastImportedId);
                }
            }
            
            return items;
        }

        protected override int BulkInsert(List<ReceiptConfiguration> receiptConfigurations)
        {
            foreach (var receiptConfiguration in receiptConfigurations)
            {
                // Null row collections are treated as empty, so a configuration with no rows still
                // reaches AddList below; rows with a null element list are skipped.
                foreach (var row in receiptConfiguration.ReceiptConfigurationRows ?? Enumerable.Empty<ReceiptConfigurationRow>())
                {
                    if (row.ReceiptConfigurationElements != null)
                    {
                        _elementRepository.AddList(row.ReceiptConfigurationElements);
                    }
                }
                
                if (receiptConfiguration.ReceiptConfigurationRows != null)
                {
                    _rowRepository.AddList(receiptConfiguration.ReceiptConfigurationRows);
                }
            }
            
            // The count returned covers configurations only, not the rows or elements added above.
            return _repository.AddList(receiptConfigurations);
        }

        protected override int SingleInsert(ReceiptConfiguration receiptConfiguration)
        {
            // Same children-first order as BulkInsert, but with one Add per element and per row;
            // the 1 or 0 result comes from the configuration add alone.
            foreach (var row in receiptConfiguration.ReceiptConfigurationRows ?? Enumerable.Empty<ReceiptConfigurationRow>())
            {
                if (row.ReceiptConfigurationElements != null)
                {
                    foreach (var element in row.ReceiptConfigurationElements)
                    {
                        _elementRepository.Add(element);
                    }
                }
            }
            
            if (receiptConfiguration.ReceiptConfigurationRows != null)
            {
                foreach (var row in receiptConfiguration.ReceiptConfigurationRows)
                {
                    _rowRepository.Add(row);
                }    
            }
            
            if (_repository.Add(receiptConfiguration) != null)
            {
                return 1;
            }
            
            return 0;
        }

        protected override int BulkUpdate(List<ReceiptConfiguration> receiptConfigurations)
        {
            foreach (var rc in receiptConfigurations)
            {
                foreach (var row in rc.ReceiptConfigurationRows ?? Enumerable.Empty<ReceiptConfigurationRow>())
                {
                    // For each incoming row, every stored element pointing at that row's Id is
                    // removed before the incoming elements are added, so an element dropped from
                    // the export is not kept.
                    _elementRepository.DeleteList(_elementRepository.GetAll(x => x.ReceiptConfigurationRowId == row.Id));
                    if (row.ReceiptConfigurationElements != null)
                    {
                        _elementRepository.AddList(row.ReceiptConfigurationElements);
                    }
                }

                // Stored rows are matched by the configuration's Id and all removed, then the
                // incoming rows are added; a configuration exported with null rows ends up with no
                // rows stored.
                _rowRepository.DeleteList(_rowRepository.GetAll(x => x.ReceiptConfigurationId == rc.Id));
                if (rc.ReceiptConfigurationRows != null)
                {
                    _rowRepository.AddList(rc.ReceiptConfigurationRows);
                }

            }
            
            // As with inserts, only the configuration update count is returned.
            return _repository.UpdateList(receiptConfigurations);
        }

        protected override int SingleUpdate(ReceiptConfiguration receiptConfiguration)
        {
            // Mirrors BulkUpdate for one configuration; only the final Update decides the 1 or 0
            // result.
            foreach (var row in receiptConfiguration.ReceiptConfigurationRows ?? Enumerable.Empty<ReceiptConfigurationRow>())
            {
                _elementRepository.DeleteList(_elementRepository.GetAll(x => x.ReceiptConfigurationRowId == row.Id));
                if (row.ReceiptConfigurationElements != null)
                {
                    _elementRepository.AddList(row.ReceiptConfigurationElements);
                }
            }
            
            _rowRepository.DeleteList(_rowRepository.GetAll(x => x.ReceiptConfigurationId == receiptConfiguration.Id));
            if (receiptConfiguration.ReceiptConfigurationRows != null)
            {
                _rowRepository.AddList(receiptConfiguration.ReceiptConfigurationRows);
            }

            if (_repository.Update(receiptConfiguration) != null)
            {
                return 1;
            }
            
            return 0;
        }

        protected override int BulkDelete(List<long> receiptConfigurationIds)
        {
            var count = 0;
            
            foreach (var receiptConfigurationId in receiptConfigurationIds)
            {
                // First throws when no stored configuration has the id, which stops the rest of
                // the batch. The loop below does not check for null, so the stored row collection
                // has to be non-null here.
                var receiptConfigurationFromDb = _repository.GetAll(x => x.Id == receiptConfigurationId).First();

                foreach (var row in receiptConfigurationFromDb.ReceiptConfigurationRows)
                {
                    count += _elementRepository.DeleteList(row.ReceiptConfigurationElements);
                }
                
                count += _rowRepository.DeleteList(receiptConfigurationFromDb.ReceiptConfigurationRows);
                _repository.Delete(receiptConfigurationFromDb);
                // The tally adds what each DeleteList reports plus one for the configuration; if
                // DeleteList reports the number removed, two rows of three elements each give 6 +
                // 2 + 1 = 9.
                count++;
            }
            
            return count;
        }

        protected override int SingleDelete(long receiptConfigurationId)
        {
            var count = 0;
            var receiptConfigurationFromDb = _repository.GetAll(x => x.Id == receiptConfigurationId).First();

            foreach (var row in receiptConfigurationFromDb.ReceiptConfigurationRows)
            {
                count += _elementRepository.DeleteList(row.ReceiptConfigurationElements);
            }
                
            count += _rowRepository.DeleteList(receiptConfigurationFromDb.ReceiptConfigurationRows);
            _repository.Delete(receiptConfigurationFromDb);
            // Same tally as BulkDelete for one configuration, so the result can exceed 1.
            count++;

            return count;
        }

        #endregion
    }
}
