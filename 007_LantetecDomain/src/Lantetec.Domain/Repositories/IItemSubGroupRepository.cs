/*
 * Looks up one ItemSubGroup either by its id or by its number, and both keys are long.
 */
namespace Lantetec.Domain.Repositories
{
    using Lantetec.Domain.Data.Partial;

    public interface IItemSubGroupRepository
    {
        ItemSubGroup GetItemSubGroup(long itemSubGroupId);

        ItemSubGroup GetItemSubGroupByNumber(long itemSubGroupNumber);
    }
}
