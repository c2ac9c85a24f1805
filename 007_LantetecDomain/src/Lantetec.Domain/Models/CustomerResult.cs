/*
 * Pairs a customer with an optional sale; IsRefundOrUnpark is true whenever Sale is non-null.
 */
using Alvono.SaleModel;

namespace Lantetec.Domain.Models
{
    public class CustomerResult
    {
        public Customer Customer { get; set; }
        public Sale Sale { get; set; }
        public bool IsRefundOrUnpark => Sale is {};
    }
}
