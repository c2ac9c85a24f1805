/*
 * Stock replenishment methods: None (0, the default) or MinMax (1).
 */
namespace Alvono.Base.Common.Enums
{
    public enum ReplenishmentMethod
    {
        None = 0,
        MinMax = 1
    }
}
