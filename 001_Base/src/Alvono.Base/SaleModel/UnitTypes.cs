using VeltaZa.Common.Models.VeltaZa.Enums;

namespace Alvono.SaleModel
{
    /// <summary>
    /// The unit types the sale engine treats alike: an item sold per piece (Normal, Unit) can be copied and
    /// counted; other units (kg, liter, ...) are weighed or measured.
    /// </summary>
    public static class UnitTypes
    {
        public const UnitType Normal = UnitType.PCS;
        public const UnitType Unit = UnitType.PCS;
    }
}
