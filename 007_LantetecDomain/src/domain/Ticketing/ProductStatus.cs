/*
 * Product status with only Active at 0 and Cancelled at 9.
 */
namespace Lantetec.Domain.Ticketing
{
    public enum ProductStatus
    {
        Active = 0,
        Cancelled = 9,
    }
}
