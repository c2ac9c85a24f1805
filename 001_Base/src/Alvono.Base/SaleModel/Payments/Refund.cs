namespace Alvono.Base.SaleModel
{
    public class Refund : TransactionInfo
    {
        public bool Offline { get; set; }
    }
}
