/*
 * Kinds of floor object: table, rounded table or wall, numbered from 1.
 */
namespace Alvono.Base.Enum
{
    public enum FloorObjectTypeEnum
    {
        Table = 1,
        RoundedTable = 2,
        Wall = 3
    }
}
