/*
 * Units of a ticket line. PCS (0) is the default, and each value equals the UnitType member of the
 * same name, so casting between the two keeps the unit.
 */
namespace Alvono.Base.PosTicket.Enums
{
    public enum PosTicketUnitType
    {
        PCS = 0,
        KG = 1,
        Gram = 2,
        Liter = 3,
        Day = 4,
        Hour = 5,
        Minute = 6,
        Mililiter = 7,
        Centiliter = 8,
        Deciliter = 9
    }
}
