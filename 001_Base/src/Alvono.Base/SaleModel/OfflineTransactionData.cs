using System;

namespace Alvono.SaleModel
{
    /// <summary>
    /// Number and date of a transaction that was made offline (on paper) and is entered afterwards.
    /// </summary>
    public class OfflineTransactionData
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
    }
}
