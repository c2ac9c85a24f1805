/*
 * Converts a sale to its ticket form using the company id from global state and hands it to the
 * ticket storage. The storage call can optionally be wrapped in the dialog service's progress
 * display.
 */
using System;
using System.Threading.Tasks;
using Alvono.SaleEngine.Services;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Stores a sale (paid, stopped or parked) as its PosTicket through the ticket storage.
    /// </summary>
    public class SaleStorageService : ISaleStorageService
    {
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;

        public SaleStorageService(IPosTicketStorage posTicketStorage, IGlobalState globalState, IDialogService dialogService)
        {
            _posTicketStorage = posTicketStorage;
            _globalState = globalState;
            _dialogService = dialogService;
        }

        public Task<bool> StoreSale(Sale sale, bool showProgressDialog = true)
        {
            var posTicket = SaleConverter.ConvertSaleToPosTicket(sale, _globalState.CompanyId);
            // The store is deferred as a delegate so the same call can run either inside the
            // progress display or directly. The conversion has already happened by then, whichever
            // branch is taken.
            Func<Task<bool>> store = () => _posTicketStorage.StorePosTicket(posTicket);
            return showProgressDialog ? _dialogService.WithProgress(store) : store();
        }
    }
}
