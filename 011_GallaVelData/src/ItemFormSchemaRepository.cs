/*
 * Manages form schemas in a cache keyed by schema id and keeps their child rows in step: fields,
 * field options and schema-to-item links. Loading goes through Query, which reads schemas and then
 * attaches fields, sorted options and linked items from whole-table reads. Adding writes the child
 * rows, and removing deletes them by id lists through the connection's RemoveRange helper.
 * GetSchema checks the cache first and falls back to the same loading path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using GallaVel.Data.Sqlite;
using GallaVel.Extensions;

namespace GallaVel.Data
{
    public class ItemFormSchemaRepository : CachedSqliteRepository<ItemFormSchema, long>, IItemFormSchemaRepository
    {
        public ItemFormSchemaRepository(IDatabaseService databaseService) : base(databaseService, schema => schema.Id)
        {
        }

        public IEnumerable<ItemFormSchema> GetSchemaByItem(long itemId)
        {
            // Reads the link rows for the item and projects them to the ids of the schemas linked
            // to it.
            var schemaIds = _connection.Table<ItemFormSchemaItem>().Where(s => s.ItemId == itemId).Select(s => s.SchemaId);
            // Keeps only active schemas whose cache key is one of the linked schema ids.
            return _cache.Where(s => schemaIds.Contains(s.Key) && s.Value.IsActive).Select(s => s.Value);
        }

        /// <summary>
        /// Writes the child rows of the added schemas. The true argument to InsertAll runs each
        /// batch in a transaction.
        /// </summary>
        protected override void AddRelatedData(IReadOnlyList<ItemFormSchema> records)
        {
            var fields = records.SelectMany(s => s.ItemFormFields);
            _connection.InsertAll(fields, true);
            var options = fields.SelectMany(s => s.Options);
            _connection.InsertAll(options, true);
            // Builds one link row for each schema-item pair; for example, a schema with 3 items
            // yields 3 rows carrying that schema's Id.
            var itemFormSchemaItems = records.SelectMany(s => s.FormSchemaItems, (schema, item) => new ItemFormSchemaItem()
            {
                SchemaId = schema.Id,
                ItemId = item.ItemId
            });
            _connection.InsertAll(itemFormSchemaItems, true);
        }

        protected override void RemoveRelatedData(IReadOnlyList<ItemFormSchema> records)
        {
            // The base removal runs first, and then the child rows are deleted: options by field
            // id, fields by schema id, and link rows by schema id.
            base.RemoveRelatedData(records);
            var fields = records.SelectMany(s => s.ItemFormFields);
            _connection.RemoveRange("ItemFormFieldOption", "ItemFormFieldId", fields.Select(x => x.Id).ToList());
            // One schema id is taken per field, so the same id can appear several times in the IN
            // list. This relies on each field's SchemaId having a value.
            _connection.RemoveRange("ItemFormField", "SchemaId", fields.Select(s => s.SchemaId.Value).ToList());
            _connection.RemoveRange("ItemFormSchemaItem", "SchemaId", records.Select(x => x.Id).ToList());
        }

        protected override IEnumerable<ItemFormSchema> Query(Expression<Func<ItemFormSchema, bool>> predicate = null)
        {
            // Routes the base class's loading through GetSchemasIncluded, so schemas come back
            // with their children attached.
            return GetSchemasIncluded(predicate);
        }

        private IEnumerable<ItemFormSchema> GetSchemasIncluded(Expression<Func<ItemFormSchema, bool>> predicate)
        {
            // Holds _dbLock while all the table reads and the assembly below run.
            lock (_dbLock)
            {
                List<ItemFormSchema> result = predicate == null
                    ? _connection.Table<ItemFormSchema>().ToList()
                    : _connection.Table<ItemFormSchema>().Where(predicate).ToList();
                
                // When no schema matches, this returns early and skips reading the child tables.
                if (!result.Any())
                {
                    return result;
                }

                // Each child table is read once and matched in memory, instead of being queried
                // per schema.
                var fields = _connection.Table<ItemFormField>().ToList();
                var options = _connection.Table<ItemFormFieldOption>().ToLookup(s => s.ItemFormFieldId);
                var items = _connection.Table<Item>().ToLookup(s => s.ItemId);
                var itemsFormSchemaItems = _connection.Table<ItemFormSchemaItem>().ToLookup(s => s.SchemaId);
                
                foreach (var schema in result)
                {
                    schema.ItemFormFields = fields.Where(s => s.SchemaId == schema.Id).ToList();
                    foreach (var field in schema.ItemFormFields)
                    {
                        // A field with no option rows keeps whatever Options it already had.
                        if (options.Contains(field.Id))
                        {
                            // Options are ordered by Number.
                            field.Options = options[field.Id].OrderBy(s => s.Number).ToList();
                        }
                    }

                    // FormSchemaItems is appended to rather than replaced, so items already on the
                    // schema stay.
                    if (schema.FormSchemaItems == null)
                    {
                        schema.FormSchemaItems = new List<Item>();
                    }

                    // Follows the link rows to item ids and then to item rows. A lookup returns an
                    // empty sequence for a missing key, so a schema without links adds nothing.
                    schema.FormSchemaItems.AddRange(itemsFormSchemaItems[schema.Id].SelectMany(s => items[s.ItemId]));
                }

                return result;
            }
        }

        /// <summary>
        /// Serves a cached schema when one exists. Otherwise it loads from the database and returns
        /// null if not found, and this method does not add the loaded schema to the cache.
        /// </summary>
        public ItemFormSchema GetSchema(long schemaId)
        {
            if (_cache.ContainsKey(schemaId))
            {
                return _cache[schemaId];
            }

            return GetSchemasIncluded(s => s.Id == schemaId).FirstOrDefault();
        }
    }
}
