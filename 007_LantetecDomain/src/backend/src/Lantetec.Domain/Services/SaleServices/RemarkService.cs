/*
 * Sets free-text remarks on a whole sale or on its selected line, using a supplied value or
 * prompting for one with a string-input dialog. A sale-level remark that is not blank is refused
 * when usedRemarks already contains it. The dialog paths and the sale-level path call
 * RefreshHeader after updating.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class RemarkService : BaseSaleService
    {
        private readonly IGlobalState _globalState;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;

        public RemarkService(
            IGlobalState globalState,
            IPosTicketStorage posTicketStorage,
            IDialogService dialogService,
            ISecondDeviceService secondDeviceService,
            IRepository<CardSchema> cardSchemaRepository,
            IRepository<PromotionSetting> promotionSettingsRepository,
            IPromotionRepository promotionRepository,
            ILocalizer localizer)
                : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingsRepository, promotionRepository, cardSchemaRepository)
        {
            _globalState = globalState;
            _posTicketStorage = posTicketStorage;
            _dialogService = dialogService;
            _localizer = localizer;
        }

        /// <summary>
        /// Discards the success flag returned by SetRemarkForSale.
        /// </summary>
        public async Task SetRemark(Sale sale, string remark, List<string> usedRemarks)
        {
            await SetRemarkForSale(sale, remark, usedRemarks);
        }

        public async Task SetLineRemark(Sale sale, string remark)
        {
            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            // A supplied remark is stored directly and the method returns before RefreshHeader,
            // which only runs on the dialog path.
            if (remark != null)
            {
                sale.SelectedSaleLine.Remark = remark;
                return;
            }

            var dlg = await _dialogService.GetStringInput(_localizer.Translate("SetLineRemark"), "",
                dialogTitle: null, defaultValue: sale.SelectedSaleLine.Remark ?? string.Empty, "OK", "Cancel");

            if (dlg.Success)
            {
                sale.SelectedSaleLine.Remark = dlg.Value;
            }

            // Runs whether the dialog was confirmed or cancelled.
            sale.RefreshHeader();
        }

        /// <summary>
        /// Returns true only when the remark was stored. It returns false when the prompt is
        /// cancelled or the remark is a duplicate.
        /// </summary>
        public async Task<bool> SetRemarkForSale(Sale sale, string remark, List<string> usedRemarks)
        {
            if (remark == null)
            {
                var dlg = await _dialogService.GetStringInput(_localizer.Translate("SetRemark"), "",
                    dialogTitle: string.Empty, defaultValue: sale.Remark ?? string.Empty, "OK", "Cancel");

                if (!dlg.Success)
                {
                    return false;
                }

                remark = dlg.Value;
            }

            // The comparison is exact and case-sensitive. With usedRemarks ["T1"], the remark "T1"
            // is refused, while "t1", "" or "  " are accepted.
            if (usedRemarks != null && usedRemarks.Contains(remark) && !string.IsNullOrWhiteSpace(remark))
            {
                await _dialogService.MessageTranslated("RemarkUsed", "Message", "OK");
                return false;
            }

            sale.Remark = remark;
            sale.RefreshHeader();
            return true;
        }
    }
}
