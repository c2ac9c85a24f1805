using System.Collections.Generic;
using Alvono.SaleModel;

namespace Lantetec.Domain.Models
{
    /// <summary>What the back office configures for the till's payment screen: the company's payment types (imported by the sync).</summary>
    public class BackofficeSettings
    {
        public List<PaymentType> PaymentTypes { get; set; } = new List<PaymentType>();
    }
}
