/*
 * Extends TransactionInfo with an Offline flag that has no logic of its own.
 */
namespace Alvono.SaleModel
{
    public class Refund : TransactionInfo
    {
        public bool Offline { get; set; }
    }
}
