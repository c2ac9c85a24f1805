/*
 * Generic VatGroup repository with lookups either by int id or by a number held as a string.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IVatGroupRepository : IRepository<VatGroup>
    {
        VatGroup GetVatGroup(int vatGroupId);

        VatGroup GetVatGroupByNumber(string number);
    }
}
