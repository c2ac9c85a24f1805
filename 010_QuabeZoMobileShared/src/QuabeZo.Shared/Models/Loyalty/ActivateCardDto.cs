/*
 * Carries a card barcode, a user id and customer details.
 */
namespace QuabeZo.Shared.Models.Loyalty
{
    public class ActivateCardDto
    {
        public string Barcode { get; set; }
        public int UserId { get; set; }
        public CustomerDto Customer { get; set; }
    }
}
