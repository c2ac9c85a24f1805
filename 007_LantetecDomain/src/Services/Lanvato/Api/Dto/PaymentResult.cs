/*
 * Outcome of a payment; SetPaymentResultAsync copies it field by field into its request.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class PaymentResult
    {
        public string PaymentType { get; set; }
        public decimal TotalAmount { get; set; }
        public string PaymentReference { get; set; }
        public bool PaymentSucceeded { get; set; }
    }
}
