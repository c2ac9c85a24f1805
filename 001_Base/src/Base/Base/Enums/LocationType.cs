/*
 * Kinds of location, numbered 1 to 5; no member has the value 0.
 */
namespace Alvono.Base.Base.Enums;

public enum LocationType
{
    Shop = 1,
    Restaurant = 2,
    Virtual = 3,
    Boat = 4,
    Bus = 5
}
