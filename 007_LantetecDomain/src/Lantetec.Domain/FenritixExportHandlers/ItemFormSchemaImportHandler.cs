/*
 * Imports item form schemas with their fields and field options, turning each JSON export record
 * into a domain ItemFormSchema graph. GetItems parses every export of the schema type and logs and
 * skips records that fail. The write hooks then store whole schemas: an update deletes the given
 * schemas and adds them again, and deletes look schemas up by Id. The repository is an
 * IItemFormSchemaRepository, which is passed to the base class as its generic repository.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Enums;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models;
using ItemFormSchema = Lantetec.Domain.Data.ItemFormSchema;
using ItemFormField = Lantetec.Domain.Data.ItemFormField;
using ItemFormFieldOption = Lantetec.Domain.Data.ItemFormFieldOption;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class ItemFormSchemaImportHandler : BaseImportHandler<ItemFormSchema>, IItemFormSchemaImportHandler
    {
        public ItemFormSchemaImportHandler(IGlobalState globalState,
                                           ILogService logService,
                                           IItemFormSchemaRepository repository,
                                           IRepository<FailedImportRecord> failedImportRepository
                                          ) : base(globalState,
                                                   logService,
                                                   repository,
                                                   failedImportRepository
                                                  )
        {
        }

        /// <summary>
        /// No device filter is applied here: every export of the schema type becomes one schema. A
        /// record that throws is logged and skipped, and the remaining records are still processed.
        /// </summary>
        protected override List<ItemFormSchema> GetItems(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            var items = new List<ItemFormSchema>();
            foreach (var reportExport in fenritixExports.FilterByType(GetFenritixExportRecordType()))
            {
                try
                {
                    // Deserializes into the shared QuabeZo model; the using aliases at the top
                    // make the unqualified names refer to the domain types.
                    var rawItem = JsonConvert.DeserializeObject<QuabeZo.Shared.Models.ItemFormSchema>(reportExport.BosRecordData);
                    // FormSchemaItems keeps only ItemId and stays null when absent. ItemFormFields
                    // and each field's Options have no null guard, so a null there throws and the
                    // record goes to the failure log. Each field takes SchemaId from the schema
                    // Id, each option takes ItemFormFieldId from its field's Id, and ImageBytes is
                    // null when an option has no Image. Options are sorted by Number, so numbers
                    // 3, 1, 2 are stored as 1, 2, 3.
                    items.Add(new ItemFormSchema
                    {
                        Id = rawItem.Id,
                        CompanyId = rawItem.CompanyId,
                        IsActive = rawItem.IsActive,
                        Name = rawItem.Name,
                        FormSchemaItems = rawItem.FormSchemaItems?.Select(s => new Item
                        {
                            ItemId = s.ItemId,
                        }).ToList(),
                        Type = rawItem.Type,
                        ItemFormFields = rawItem.ItemFormFields.Select(s => new ItemFormField
                        {
                            Id = s.Id,
                            IsOptional = s.IsOptional,
                            Type = s.Type,
                            Key = s.Key,
                            SchemaId = rawItem.Id,
                            DisplayType = s.DisplayType,
                            Multiselect = s.Multiselect,
                            Order = s.Order,
                            Options = s.Options.Select(d => new ItemFormFieldOption
                            {
                                ItemFormFieldId = s.Id,
                                Number = d.Number,
                                Value = d.Value,
                                ImageBytes = d.Image?.FileContent,
                                Price = d.Price,
                                IsDefault = d.IsDefault
                            }).OrderBy(c => c.Number).ToList()
                        }).ToList()
                    });
                }
                catch (Exception ex)
                {
                    LogFailedImportRecord(reportExport.BosRecordData, reportExport.BosRecordKey, ex, lastImportedId, ImportActionEnum.None);
                }
            }

            return items;
        }

        protected override int BulkInsert(List<ItemFormSchema> items)
        {
            return _repository.AddList(items);
        }

        /// <summary>
        /// Replaces rather than patches: the given schemas are deleted and then added again, and
        /// the count is whatever AddList returns.
        /// </summary>
        protected override int BulkUpdate(List<ItemFormSchema> items)
        {
            _repository.DeleteList(items);
            return _repository.AddList(items);
        }

        /// <summary>
        /// Loads every schema whose Id appears in ids with one query and deletes them together; ids
        /// with no stored schema simply find no match.
        /// </summary>
        protected override int BulkDelete(List<long> ids)
        {
            var itemsToDelete = _repository.GetAll(s => ids.Contains(s.Id));
            return _repository.DeleteList(itemsToDelete);
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.ItemFormSchema;
        }

        protected override bool Exist(ItemFormSchema item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }

        /// <summary>
        /// Returns 0 without deleting anything when no schema has this id; otherwise deletes the
        /// schema and returns 1.
        /// </summary>
        protected override int SingleDelete(long id)
        {
            var item = _repository.Find(id);

            if (item is null)
            {
                return 0;
            }

            _repository.Delete(item);
            return 1;
        }
    }
}
