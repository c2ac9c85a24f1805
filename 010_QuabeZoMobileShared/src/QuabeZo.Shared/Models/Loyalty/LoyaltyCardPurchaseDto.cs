/*
 * A loyalty card purchase: card barcode, decimal amount and a transaction reference.
 */
namespace QuabeZo.Shared.Models.Loyalty
{
    public class LoyaltyCardPurchaseDto
    {
        public string Barcode { get; set; }
        public decimal Amount { get; set; }
        public string TransactionReference { get; set; }
    }
    
}
