/*
 * Generic PosTicketProcessorState repository with a lookup by string name, with the same members
 * as IOldPosTicketProcessorStateRepository.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IPosTicketProcessorStateRepository : IRepository<PosTicketProcessorState>
    {
        PosTicketProcessorState Get(string name);
    }
}
