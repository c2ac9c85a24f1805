/*
 * Pairs a barcode with a decimal points amount and user id.
 */
namespace QuabeZo.Shared.Models.Loyalty
{
    public class LoyaltyRedeemPointsDto
    {
        public string Barcode { get; set; }
        public decimal Points { get; set; }
        public int UserId { get; set; }
    }
}
