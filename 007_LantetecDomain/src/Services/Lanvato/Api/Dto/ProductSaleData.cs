/*
 * Codes identifying a sold product: reference, product code, owner id and sequence number.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class ProductSaleData
    {
        public int RefNumber { get; set; }
        public long ProductCode { get; set; }
        public long ProductOwnerId { get; set; }
        public long ProductSequenceNumber { get; set; }
    }
}
