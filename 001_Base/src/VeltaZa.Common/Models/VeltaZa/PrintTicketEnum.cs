/*
 * Ticket printing options numbered 1 to 4; NeverPrint has the same value as Disabled.
 */
namespace VeltaZa.Common.Models.VeltaZa.Enums
{
    public enum PrintTicket
    {
        Disabled = 1,
        NoBarcode = 2,
        GeneratedBarcode = 3,
        Online = 4,
        NeverPrint = Disabled
    }
}
