/*
 * Abstract base for stored entities; each subclass supplies its own identifier as a string.
 */
using SQLite;

namespace Lantetec.Domain.Data.Common
{
    public abstract class BaseEntity : CommonProperties
    {
        public abstract string GetIdAsString();
    }
}
