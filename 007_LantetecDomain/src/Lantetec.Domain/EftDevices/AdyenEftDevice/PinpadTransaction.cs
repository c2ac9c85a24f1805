/*
 * Holds one payment's request identifiers, amount, refund flag and formatted receipts kept for
 * reprinting; PrintData starts as an empty list.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice
{
    class PinpadTransaction
    {
        public string ServiceID { get; set; }
        public string TransactionID { get; set; }
        public decimal Amount { get; set; }

        public List<string> PrintData { get; set; }=new List<string>();
        public bool IsRefund { get; set; }
    }
}
