/*
 * Repository contract that returns one PriceLine by its int id.
 */
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IPriceLineRepository
    {
        PriceLine GetPriceLine(int id);
    }
}
