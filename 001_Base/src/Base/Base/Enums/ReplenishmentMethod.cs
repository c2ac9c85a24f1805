/*
 * Replenishment methods, with None at 0 as the default value.
 */
namespace Alvono.Base.Base.Enums;

public enum ReplenishmentMethod {
    None = 0,
    MinMax = 1,
    SaleHistory = 2
}
