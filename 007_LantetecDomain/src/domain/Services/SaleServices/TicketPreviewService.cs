/*
 * Records a ticket-preview print as a stored POS ticket for the logged-in user. The user is asked
 * in turn for an item, a variant when there is more than one, and a barcode; cancelling any step
 * returns without storing. The chosen item becomes a sale line on a throwaway Sale, whose lines
 * are converted into objects of the ticket before it is stored, and a failed store is reported
 * with a message.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Alvono.SaleEngine.Services;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.ViewModels;

namespace Lantetec.Domain.Services.SaleServices
{
    public class TicketPreviewService
    {
        private readonly IUserService _userService;
        private readonly IGlobalState _globalState;
        private readonly IItemRepository _itemRepository;
        private readonly ILocalizer _localizer;
        private readonly ILogService _logService;
        private readonly IMainThreadService _mainThreadService;
        private readonly IDialogService _dialogService;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IModalPageService _modalPageService;

        public TicketPreviewService(IUserService userService, IGlobalState globalState, IItemRepository itemRepository, ILocalizer localizer, ILogService logService, IMainThreadService mainThreadService, 
            IDialogService dialogService, IModalPageService modalPageService, IPosTicketStorage posTicketStorage)
        {
            _userService = userService;
            _globalState = globalState;
            _itemRepository = itemRepository;
            _localizer = localizer;
            _logService = logService;
            _mainThreadService = mainThreadService;
            _dialogService = dialogService;
            _posTicketStorage = posTicketStorage;
            _modalPageService = modalPageService;
        }

        public async Task TicketPreviewPrinted()
        {
            var user = await _userService.SelectLoggedUser();
            // With no logged user selected nothing is recorded.
            if (user == null) return;

            var ticket = new PosTicket(TicketTypeEnum.TicketPreviewPrinted, 0, _globalState.ShiftId, user.Id, user.Name,
                _globalState.CompanyId, _globalState.LocationId, 
            _globalState.DeviceId, _globalState.Location.Number, user.Number);
            // This Sale is never saved; it only builds and holds the line so the converter can
            // read it, and its own price line id is passed when the line is created.
            var fakeSale = new Alvono.SaleModel.Sale();

            var vm = new SearchItemDialogViewModel(_itemRepository, _localizer, _logService, _mainThreadService)
            {
                Title = _localizer.Translate("SearchItem"),
                DialogTitle = _localizer.Translate("SearchItem"),
                PlaceHolderText = _localizer.Translate("Min3char"),
                SearchCharCount = 3
            };

            vm = await _dialogService.ShowModalPage(vm);

            if (!vm.DialogResultSuccess) return;

            var item = vm.Result as SaleItem;
            SaleItemVariant saleItemVariant = null;

            // One variant is taken without asking; otherwise the list is offered sorted by
            // OrderPriority descending, then by Description, so for priorities 2, 5 and 5 the two
            // 5s come first in name order.
            if (item.ItemVariants.Count == 1)
                saleItemVariant = item.ItemVariants.First();
            else
            {
                var res = await _dialogService.Select(item.ItemVariants.OrderByDescending(v => v.OrderPriority).ThenBy(v => v.Description).ToList(),
                    v => v.Description, null, _localizer.Translate("SelectVariant"));

                if (!res.Success) return;
                saleItemVariant = res.Value;
            }

            var barcodeDialogResult = await _modalPageService.ShowBarcodeInputDialog();

            if (!barcodeDialogResult.DialogResultSuccess) return;

            var barcode = barcodeDialogResult.Value;

            var line = SaleLineCreateService.CreateSaleLine(item, 0, _globalState.LocationId, _globalState.FallbackPriceLine, fakeSale.PriceLineId, _globalState.SaleChannelId, null, barcode, itemVariant:saleItemVariant);
            // The typed barcode is passed to the line factory and is also added to the line's
            // ticket details barcode list.
            line.TicketDetails.Barcodes.Add(barcode);
            fakeSale.AddSaleLine(line);

            // Only lines with a positive Qty become ticket objects; if the single line is dropped
            // here, the ticket is stored without items.
            fakeSale.SaleLines
                .Where(x => x.Qty > 0).Select(saleLine => SaleConverter.ConvertSaleLineToPosTicketItemSale(saleLine, _globalState.CompanyId))
                .ToList().ForEach(ticket.Objects.Add);

            if (!await _posTicketStorage.StorePosTicket(ticket))
                await _dialogService.MessageTranslated("OperationFailed");
        }
    }
}
