/*
 * Write contract for T: add, update and delete single records, plus list and delete-all operations
 * that each return an int.
 */
using System.Collections.Generic;

namespace Alvono.Forms.Interfaces
{
    public interface IWriteOnlyRepository<T>
    {
        T Add(T record);

        T Update(T record);

        void Delete(T record);

        int AddList(IReadOnlyList<T> list);

        int UpdateList(IReadOnlyList<T> list);

        int DeleteList(IReadOnlyList<T> list);

        int DeleteAll();
    }
}
