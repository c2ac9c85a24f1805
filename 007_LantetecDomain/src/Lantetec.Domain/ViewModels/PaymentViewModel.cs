using Alvono.Forms.ViewModels.Base;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>The till's payment screen model that PayService is handed. (The payment page of the main POS app is not part of this repository.)</summary>
    public class PaymentViewModel : ViewModelBase
    {
    }
}
