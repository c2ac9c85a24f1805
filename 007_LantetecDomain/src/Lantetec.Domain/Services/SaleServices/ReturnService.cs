/*
 * Returns the selected line of a sale through the sale engine's static return routine and then
 * recalculates totals. The base service's lock and selection checks run first.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.ViewModels.Dialogs;
using Xamarin.Forms;
using Lantetec.Domain.Interfaces;
using System;
using Serilog;

namespace Lantetec.Domain.Services.SaleServices
{
    public class ReturnService : BaseSaleService
    {
        public ReturnService(IDialogService dialogService, IGlobalState globalState, ILocalizer localizer, ISecondDeviceService secondDeviceService, IRepository<PromotionSetting> promotionSettingsRepository, IPromotionRepository promotionRepository, IRepository<CardSchema> cardSchemaRepository)
        : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingsRepository, promotionRepository, cardSchemaRepository)
        {
        }

        /// <summary>
        /// A null sale, a locked sale or a missing selection each end the call without changing
        /// anything. The null check comes first so that the validators always receive a sale.
        /// </summary>
        public async Task ReturnSaleLine(Sale sale)
        {
            if (sale == null)
                return;
            if (!ValidateLockedSale(sale))
                return;
            if (!ValidateSelectedSaleLine(sale))
                return;
            // The name is fully qualified because this class has the same name as the engine's
            // return service.
            Alvono.SaleEngine.Services.ReturnService.ReturnSaleLine(sale.SelectedSaleLine);
            await UpdateTotals(sale);
        }
    }

}
