/*
 * Idle screen shown between customers. It takes flight information either from a scanned value,
 * delivered as a FlightInfoRead app event, or from a flight number typed into a dialog. On success
 * it opens the sale screen with the flight attached and a tracking session started. A scanned
 * value is first offered to the navigation service as a settings code, and is parsed as flight
 * data only if that does not apply.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.PosTicket;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Services;
using Alvono.Forms.ViewModels.Base;
using Alvono.SaleModel;
using Xamarin.Forms;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Flights;
using Lantetec.Domain.Interfaces;

namespace Lantetec.SelfCheckout.ViewModels
{
    public class IdleViewModel : ViewModelBase, IAppMessageReceiver
    {
        private readonly INavigationService _navigationService;
        
        /// <summary>
        /// Result of the last flight entry; it is set to null after a successful scan so the view
        /// shows no error.
        /// </summary>
        private EnterFlightResultCode? _code;
        private ICommand _loadFlightInfoCommand;
        private readonly FlightService _flightService;

        public EnterFlightResultCode? Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public ICommand LoadFlightInfoCommand
        {
            get => _loadFlightInfoCommand;
            private set => SetProperty(ref _loadFlightInfoCommand, value);
        }

        public IdleViewModel(IAppMessageService appMessageService, 
            IDialogService dialogService,
            INavigationService navigationService,
            CommandFactory commandFactory, FlightService flightService)
        {
            // Registers for scanner events, which arrive in Handle.
            appMessageService.Subscribe(this, new List<AppEvent> { AppEvent.FlightInfoRead });

            LoadFlightInfoCommand = commandFactory.CreateCommand<IdleViewModel>("LoadFlightInfo", async () =>
                {
                    var dialogResult =
                        await dialogService.GetStringInput("Enter flight number", "", null, "", "OK", "Cancel");

                    // Cancelling the dialog leaves Code unchanged.
                    if (!dialogResult.Success)
                    {
                        return;
                    }

                    var result = _flightService.GetFlightInfoFromInput(dialogResult.Value);

                    // Code is set on every typed attempt, so a failure reason stays visible;
                    // navigation happens only on Success.
                    Code = result.EnterFlightResultCode;
                    if (Code == EnterFlightResultCode.Success)
                    {
                        await NavigateToSaleAsync(result.FlightInfo);
                    }
                }
            );

            _navigationService = navigationService;
            _flightService = flightService;
        }

        public async Task LoadFlightInfo(string scan)
        {
            // A null result from the scan parser is reported as an incorrectly formatted flight
            // number.
            var flightInfo = _flightService.GetFlightInfoFromScan(scan);

            if (flightInfo != null)
            {
                Code = null;
                await NavigateToSaleAsync(flightInfo);
                return;
            }
            
            Code = EnterFlightResultCode.FlightNumberIncorrectFormat;
        }
        
        public async void Handle(AppEvent appMessage, object data)
        {
            // A scan that the navigation service accepts as a settings code opens settings and is
            // not treated as flight data.
            if (await _navigationService.NavigateToSettings(data.ToString()))
            {
                return;
            }
            
            await LoadFlightInfo(data.ToString());

        }
        
        private async Task NavigateToSaleAsync(PosTicketFlightInfo info)
        {
            // The initializer runs on the sale view model being opened, setting the flight before
            // the session starts tracking.
            await _navigationService.NavigateAsync<SaleViewModel>(x =>
            {
                x.FlightInfo = info;
                x.SessionManager.StartTrackSession();
            });
        }
    }
}
