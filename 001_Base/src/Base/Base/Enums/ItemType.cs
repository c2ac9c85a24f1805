/*
 * Item categories are numbered 1 to 4, with no member for 0.
 */
namespace Alvono.Base.Base.Enums;

public enum ItemType
{
    Retail = 1,
    Tourism = 2,
    Service = 3,
    Food = 4
}
