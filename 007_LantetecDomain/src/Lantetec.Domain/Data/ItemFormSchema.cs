/*
 * Stores form schemas, their links to items, their fields and the fields' options as four SQLite
 * tables tied together by ids. A schema reaches its items through ItemFormSchemaItem rows, a field
 * points back to its schema by SchemaId, and an option points to its field by ItemFormFieldId. The
 * list properties marked Ignore are not columns, so the caller fills them from those rows.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Lantetec.Domain.Data.Partial;
using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A form that is asked for the items it is linked to (or for a whole ticket, by its type).
    /// </summary>
    public class ItemFormSchema
    {
        [PrimaryKey]
        public long Id { get; set; }

        public string Name { get; set; }

        public ItemFormSchemaType Type { get; set; }

        public bool IsActive { get; set; }

        public int CompanyId { get; set; }

        [Ignore]
        public virtual List<Item> FormSchemaItems { get; set; }

        [Ignore]
        public virtual List<ItemFormField> ItemFormFields { get; set; }
    }

    /// <summary>
    /// Links a form schema to an item.
    /// </summary>
    public class ItemFormSchemaItem
    {
        /// <summary>
        /// Auto-incremented, unlike the schema and field ids, so SQLite assigns the key when a link
        /// row is inserted with Id 0.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        [Indexed]
        public long SchemaId { get; set; }

        [Indexed]
        public long ItemId { get; set; }

        public int Order { get; set; }
    }

    public class ItemFormField
    {
        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// Nullable, so a field can be stored without a schema.
        /// </summary>
        [Indexed]
        public long? SchemaId { get; set; }

        public string Key { get; set; }

        public FormFieldType Type { get; set; }

        public ItemFormFieldOptionDisplayEnum DisplayType { get; set; }

        public bool IsOptional { get; set; }

        public bool Multiselect { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Starts as an empty list, so a field whose options were never loaded gives no null here;
        /// FormSchemaItems and ItemFormFields start as null.
        /// </summary>
        [Ignore]
        public virtual List<ItemFormFieldOption> Options { get; set; } = new List<ItemFormFieldOption>();
    }

    public class ItemFormFieldOption
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Indexed so that all options of one field can be read by the field's id.
        /// </summary>
        [Indexed]
        public long ItemFormFieldId { get; set; }

        public int Number { get; set; }

        public string Value { get; set; }

        public byte[] ImageBytes { get; set; }

        public decimal? Price { get; set; }

        public bool IsDefault { get; set; }
    }
}
