/*
 * Describes an item form schema as nested data: the schema names the items it applies to by id and
 * lists its fields, each field lists its options, and an option may carry an image as raw bytes.
 * The classes have no logic.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;

namespace QuabeZo.Shared.Models
{
    /// <summary>An item form schema as the back office exports it: its items and its fields with their options.</summary>
    public class ItemFormSchema
    {
        public long Id { get; set; }
        public int CompanyId { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public ItemFormSchemaType Type { get; set; }
        public List<ItemFormSchemaItem> FormSchemaItems { get; set; }
        public List<ItemFormField> ItemFormFields { get; set; }
    }

    public class ItemFormSchemaItem
    {
        public long ItemId { get; set; }
    }

    public class ItemFormField
    {
        public long Id { get; set; }
        public bool IsOptional { get; set; }
        public FormFieldType Type { get; set; }
        public string Key { get; set; }
        public ItemFormFieldOptionDisplayEnum DisplayType { get; set; }
        public bool Multiselect { get; set; }
        /// <summary>
        /// Nothing here sorts fields by Order; the list keeps the order it was filled in.
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// Starts as an empty list, unlike the schema's FormSchemaItems and ItemFormFields, which
        /// start null.
        /// </summary>
        public List<ItemFormFieldOption> Options { get; set; } = new List<ItemFormFieldOption>();
    }

    public class ItemFormFieldOption
    {
        public int Number { get; set; }
        public string Value { get; set; }
        public StoredFile Image { get; set; }
        /// <summary>
        /// Nullable, so an option can carry no price at all.
        /// </summary>
        public decimal? Price { get; set; }
        public bool IsDefault { get; set; }
    }

    public class StoredFile
    {
        public byte[] FileContent { get; set; }
    }
}
