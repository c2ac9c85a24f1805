/*
 * Multi sign-on modes run from No at 0 through Select to Pin at 2.
 */
namespace Alvono.Base.Base.Enums
{
    public enum MultiSignOnEnum
    {
        No = 0, Select = 1, Pin = 2
    }
}
