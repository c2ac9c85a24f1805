/*
 * Repository contract that looks up a single Airport by its int id.
 */
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IAirportRepository
    {
        Airport GetAirport(int id);
    }
}
