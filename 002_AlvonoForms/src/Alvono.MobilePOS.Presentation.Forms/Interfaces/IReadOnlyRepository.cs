/*
 * Read-only query contract for T: lookup by key values, full or filtered lists, and existence
 * checks, with filters passed as expression trees.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Alvono.Forms.Interfaces
{
    public interface IReadOnlyRepository<T>
    {
        T Find(params object[] keys);

        IReadOnlyList<T> GetAll();

        IReadOnlyList<T> GetAll(Expression<Func<T, bool>> predicate);

        bool Any();

        bool Any(Expression<Func<T, bool>> predicate);
    }
}
