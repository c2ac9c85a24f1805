/*
 * Holds one report line made of a count, an amount and a description.
 */
namespace Lantetec.Domain.Services
{
    public class ReportCountAmount
    {
        /// <summary>
        /// Private, so outside code must pass all three values.
        /// </summary>
        private ReportCountAmount() { }

        public ReportCountAmount(int count, decimal amount, string description)
        {
            Count = count;
            Amount = amount;
            Description = description;
        }

        public int Count { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
    }
}
