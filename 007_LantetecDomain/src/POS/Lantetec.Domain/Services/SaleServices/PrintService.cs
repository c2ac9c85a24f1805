/*
 * Stores a sale as a new POS ticket that wraps a converted copy of the sale, either as receipt
 * output or as kitchen output. Both public methods run the base sale checks and end quietly when
 * either fails, then call StoreSaleAs. It builds a ticket for the logged-in user and adds the copy
 * as a print-copy object, keeping only kitchen-screen lines for the kitchen variant. A storage
 * failure is shown as a message, not returned.
 */
using System.Linq;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using System.Threading.Tasks;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class PrintService : BaseSaleService
    {
        private readonly IDialogService _dialogService;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IGlobalState _globalState;

        public PrintService(
            IGlobalState globalState,
            IDialogService dialogService,
            IPosTicketStorage posTicketStorage,
            ISecondDeviceService secondDeviceService,
            IRepository<PromotionSetting> promotionSettingRepository,
            IPromotionRepository promotionRepository,
            ILocalizer localizer,
            IRepository<CardSchema> cardSchemaRepository) : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingRepository, promotionRepository, cardSchemaRepository)
        {
            _dialogService = dialogService;
            _posTicketStorage = posTicketStorage;
            _globalState = globalState;
        }

		public async Task PrintSaleInfo(Sale sale)
        {
            // An invalid or empty sale ends here without anything being stored.
            if (!ValidateSale(sale)) return;

            if ((await ValidateEmptySale(sale)) == false)
                return;

            await StoreSaleAs(sale, TicketTypeEnum.ReceiptOut, false);
        }

        public async Task KitchenPrint(Sale sale)
        {
            if (!ValidateSale(sale)) return;

            if ((await ValidateEmptySale(sale)) == false)
                return;

            // Unlike the receipt path, the copy is filtered down to the lines marked for the
            // kitchen screen.
            await StoreSaleAs(sale, TicketTypeEnum.KitchenOutAndSale, true);
        }

        private async Task StoreSaleAs(Sale source, TicketTypeEnum targetType, bool filterForKitchenScreen)
        {
            var posTicket = PosTicketBuilder.CreatePosTicket(
                _globalState, targetType, _globalState.LoggedUser.Id,
_globalState.LoggedUser.Name, _globalState.LoggedUser.Number);
            var copyTicket = SaleConverter.ConvertSaleToPosTicket(source, _globalState.CompanyId);

            if (filterForKitchenScreen)
            {
                // Example: with three item lines of which one is flagged, the copy keeps that one
                // line; with none flagged, a message is shown and no ticket is stored.
                var kitchenScreenLines = copyTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.SendToKitchenScreen).ToList();
                if (!kitchenScreenLines.Any())
                {
                    await _dialogService.MessageTranslated("KitchenScreenNoValidLines");
                    return;
                }
                // All item-sale objects are removed before the flagged ones are appended, so those
                // lines end up after the copy's other objects.
                copyTicket.RemoveObjectsOfType<PosTicketItemSale>();
                copyTicket.Objects.AddRange(kitchenScreenLines);
            }

            posTicket.Objects.Add(new PosTicketPrintCopy(copyTicket));

            // The method returns nothing, so callers cannot tell whether storing the ticket
            // succeeded.
            if (!await _posTicketStorage.StorePosTicket(posTicket))
                await _dialogService.MessageTranslated("OperationFailed");
        }
    }
}
