using Alvono.Forms.ViewModels.Base;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>The orders panel of the customer dialog (the customer's sales are listed by <see cref="CustomerViewModel.Sales"/>).</summary>
    public class OrdersViewModel : ViewModelBase
    {
    }
}
