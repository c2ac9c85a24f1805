/*
 * Group number 1 is held back as the reserved group.
 */
namespace Alvono.Base.Common.Enums
{
    public static class ReservedGroupsNumbers
    {
        public const long RESERVEDGROUP = 1;
    }
}
