/*
 * Voucher types numbered 1 to 6, so zero has no member.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum VoucherTypes
    {
        OtherType = 1,
        OnlinePrePaid = 2,
        OnlineFullyPaid = 3,
        PaperPrePaid = 4,
        PaperFullyPaid = 5,
        OnlineGroup = 6,
    }
}
