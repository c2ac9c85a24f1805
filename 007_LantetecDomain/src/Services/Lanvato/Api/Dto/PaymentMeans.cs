/*
 * One payment part of an order: type, amount, success flag, instalment split into months and
 * monthly amount, overpayment, change and payment id.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class PaymentMeans
    {
        public bool PaymentSucceeded { get; set; }
        public string PaymentType { get; set; }
        public int Amount { get; set; }
        public int NumberOfMonths { get; set; }
        public int MonthlyAmount { get; set; }
        public bool Distributed { get; set; }
        public int OverPayment { get; set; }
        public int PaymentId { get; set; }
        public int Change { get; set; }
    }
}
