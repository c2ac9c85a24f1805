/*
 * Repository of imported setting items that also answers sale-page questions: cart splitting,
 * offline refunds and the sale page settings object.
 */
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface IImportedSettingItemRepository : IRepository<ImportedSettingItem>
    {
        bool CanSplitCart();
        ISalePageSettings GetSalePageSettings();
        bool CanOfflineRefund();
    }
}
