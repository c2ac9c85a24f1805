/*
 * Generic ReceiptConfiguration repository with a GetFirst accessor that returns a single
 * configuration.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IReceiptConfigurationRepository : IRepository<ReceiptConfiguration>
    {
        ReceiptConfiguration GetFirst();
    }
}
