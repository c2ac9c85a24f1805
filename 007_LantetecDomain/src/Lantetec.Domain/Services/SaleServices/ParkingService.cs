/*
 * Walks the user through restoring a parked sale. It refuses while the current sale has unfinished
 * work, lists the location's parked sales from the parking provider, lets the user pick one, and
 * reserves that sale before deserializing it. Each way out shows a translated message and returns
 * null, except a cancelled pick, which returns null silently. The returned sale has Restored set.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Parking;

namespace Lantetec.Domain.Services.SaleServices
{
    /// <summary>
    /// Gives back a parked sale: the user picks one of the location's parked sales, which is reserved and restored.
    /// </summary>
    public class ParkingService
    {
        private readonly IParkingProvider _parkingProvider;
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;

        public ParkingService(IParkingProvider parkingProvider, IGlobalState globalState, IDialogService dialogService, ILocalizer localizer)
        {
            _parkingProvider = parkingProvider;
            _globalState = globalState;
            _dialogService = dialogService;
            _localizer = localizer;
        }

        public async Task<Sale> Restore(Sale sale)
        {
            // A null current sale counts as no work in progress.
            if (sale != null && sale.HasUnfinishedWork)
            {
                await _dialogService.MessageTranslated("SaleInProgress");
                return null;
            }

            var overviews = await _parkingProvider.GetSalesOverviewsOfLocation(_globalState.LocationId);
            // A failed call, a missing list and an empty list all give the same message.
            if (!overviews.Success || overviews.OrdersOverviews == null || !overviews.OrdersOverviews.Any())
            {
                await _dialogService.MessageTranslated("NoParkedSales");
                return null;
            }

            // Each choice shows the creation time as hours and minutes, the first item's name and
            // the amount with two decimals, e.g. "14:05 Coffee 3.50".
            var selected = await _dialogService.Select(overviews.OrdersOverviews,
                o => $"{o.Created:HH:mm} {o.FirstItemName} {o.Amount:0.00}",
                title: _localizer.Translate("SelectTransactionForRestore"));
            if (!selected.Success || selected.Value == null)
            {
                return null;
            }

            // Any reservation status other than success, or an empty serialized sale, is reported
            // as already reserved, and nothing is opened.
            var reservation = await _parkingProvider.Reserve(selected.Value.SaleGuid);
            if (reservation.ReservationStatus != PosTicketReservationEnum.Success || string.IsNullOrEmpty(reservation.Sale))
            {
                await _dialogService.MessageTranslated("SaleAlreadyReserved");
                return null;
            }

            var restored = reservation.Sale.Deserialize<Sale>();
            restored.Restored = true;
            return restored;
        }
    }
}
