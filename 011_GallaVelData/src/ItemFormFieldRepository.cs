/*
 * Returns form fields from the cache by schema, filling each field's options from the database. It
 * also resolves the fields for an item through the schema-to-item link table.
 */
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ItemFormFieldRepository : CachedSqliteRepository<ItemFormField>, IItemFormFieldRepository
    {
        public ItemFormFieldRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public IEnumerable<ItemFormField> GetFormFieldsForSchema(long schemaId)
        {
            var result =_cache.Where(s => s.SchemaId == schemaId);
            foreach (var itemFormField in result)
            {
                // Runs one options query per field and stores the result on the cached field
                // object itself.
                itemFormField.Options = _connection.Table<ItemFormFieldOption>()
                    .Where(s => s.ItemFormFieldId == itemFormField.Id).ToList();
            }

            return result;
        }

        /// <summary>
        /// The fields of the form schemas that are linked to the item.
        /// </summary>
        public IEnumerable<ItemFormField> GetFields(long itemId)
        {
            // ToList runs the link-table query first. Each linked schema id is then expanded
            // through GetFormFieldsForSchema, and all the fields are flattened into one list.
            var schemaIds = _connection.Table<ItemFormSchemaItem>().Where(s => s.ItemId == itemId).ToList().Select(s => s.SchemaId);
            return schemaIds.SelectMany(GetFormFieldsForSchema).ToList();
        }
    }
}
