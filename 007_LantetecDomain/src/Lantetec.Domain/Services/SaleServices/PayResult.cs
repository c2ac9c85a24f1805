using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.SaleServices
{
    /// <summary>The outcome of <see cref="PaymentService.PayAndValidate"/>: paid in full, and the foreign currency that was taken, if any.</summary>
    public class PayResult
    {
        public bool Success { get; set; }
        public Currency Currency { get; set; }
    }
}
