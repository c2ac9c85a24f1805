/*
 * Assortment states for an item start at 1, so 0 matches no member.
 */
namespace Alvono.Base.Base.Enums;

public enum ItemAssortmentStatus
{
   None = 1, InAssortment = 2, Searchable = 3
}
