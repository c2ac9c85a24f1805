/*
 * Generic ItemFormField repository plus two queries that return fields either by item id or by
 * schema id, both long.
 */
using System.Collections.Generic;

using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IItemFormFieldRepository : IRepository<ItemFormField>
    {
        IEnumerable<ItemFormField> GetFields(long itemId);
        IEnumerable<ItemFormField> GetFormFieldsForSchema(long schemaId);
    }
}
