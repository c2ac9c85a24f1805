/*
 * Generic PosTicketProcessorState repository with a lookup of one state by its string name.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IOldPosTicketProcessorStateRepository : IRepository<PosTicketProcessorState>
    {
        PosTicketProcessorState Get(string name);
    }
}
