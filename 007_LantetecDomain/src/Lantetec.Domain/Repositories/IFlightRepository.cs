/*
 * Repository contract that looks up a single Flight by its int id.
 */
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IFlightRepository
    {
        Flight GetFlight(int id);
    }
}
