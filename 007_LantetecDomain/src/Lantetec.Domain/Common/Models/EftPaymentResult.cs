using Alvono.Base.Models.Payment;
using Alvono.Forms.Components;
using Alvono.Forms.Models;

namespace Lantetec.Domain.Models
{
    public enum PaymentErrorType
    {
        NotSet,
        ActivityNotFound,
        ResultTextIsNull,
        PendingTransaction,
        NotSupported,
    }
}
