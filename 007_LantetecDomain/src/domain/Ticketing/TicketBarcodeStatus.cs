/*
 * Byte-backed barcode status running from 1 to 3, so zero names no member.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum TicketBarcodeStatus : byte
    {
        Valid = 0x01,
        Cancelled = 0x02,
        Invalid = 0x03,
    }
}
