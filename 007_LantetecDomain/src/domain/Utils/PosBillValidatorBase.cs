/*
 * Callbacks for validated and rejected bills; the static using lets BillRejectedReasons appear
 * without its PosBillValidatorBase prefix.
 */
using System.IO.Ports;
using static Lantetec.Domain.Utils.PosBillValidatorBase;

namespace Lantetec.Domain.Utils
{
    public delegate void BillValidatorBillValidatedHandler(object sender, string IsoCurrency, double BillValue);
    public delegate void BillValidatorBillRejectedHandler(object sender, BillRejectedReasons RejectedReason);
}
