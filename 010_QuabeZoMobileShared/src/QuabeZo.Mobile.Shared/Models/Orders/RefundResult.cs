/*
 * Outcome of a refund: a result code plus a Sale string.
 */
using Alvono.Base.Base.Enums;

namespace QuabeZo.Shared.Models.Orders
{
    public class RefundResult
    {
        public RefundResultCode Code { get; set; }
        public string Sale { get; set; }
    }
}
