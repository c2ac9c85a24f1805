using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public static class SaleExtensions
    {
        /// <summary>A sale to a customer: one is attached to it, at a till that records customers.</summary>
        public static bool IsCustomerSile(this Sale sale, IGlobalState globalState) => sale.Customer != null && globalState.AskCustomerInfo;
    }
}
