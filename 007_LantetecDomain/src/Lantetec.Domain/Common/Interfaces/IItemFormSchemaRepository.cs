/*
 * Repository of item form schemas, found either as all schemas of one item id or as a single
 * schema by its own id.
 */
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface IItemFormSchemaRepository: IRepository<ItemFormSchema>
    {
        IEnumerable<ItemFormSchema> GetSchemaByItem(long itemId);
        ItemFormSchema GetSchema(long schemaId);
    }
}
