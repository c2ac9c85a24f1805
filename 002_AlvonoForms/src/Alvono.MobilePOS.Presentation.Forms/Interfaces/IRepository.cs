/*
 * Joins the read and write repository contracts for T into one interface, adding no members.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IRepository<T> : IReadOnlyRepository<T>, IWriteOnlyRepository<T>
    {
    }
}
