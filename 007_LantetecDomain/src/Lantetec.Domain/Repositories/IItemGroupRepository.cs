/*
 * Looks up one ItemGroup either by its id or by its number, and both keys are long.
 */
namespace Lantetec.Domain.Repositories
{
    using Lantetec.Domain.Data.Partial;

    public interface IItemGroupRepository
    {
        ItemGroup GetItemGroup(long itemGroupId);

        ItemGroup GetItemGroupByNumber(long itemGroupNumber);
    }
}
