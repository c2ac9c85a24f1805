/*
 * Runs the airport step of a sale, which captures flight data before the sale continues. Flight
 * data comes from a typed flight number through LoadTicketInfoCommand or from a scanned barcode
 * through LoadFlightInfo, and both go through FlightService. In arrival mode
 * (ScanFinalDestinationBoardingPass) the flight's destination code must equal FinalDestination
 * before it is taken; otherwise a mismatch flag is raised for the view. An accepted flight is
 * stored in Result and every registered finished action is called with true; paths that end
 * without flight data call them with false. The tile menu comes from AirportMenuService, which is
 * handed this view model first, and Reset returns every property to its starting values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.PosTicket;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Base;
using Xamarin.Forms;
using Lantetec.Domain.Data;
using Lantetec.Domain.Flights;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.AirportSale;
using Lantetec.Domain.Services.SaleServices;
using static Lantetec.Domain.Flights.EnterFlightResultCode;

namespace Lantetec.Domain.ViewModels
{
    public class AirportSaleViewModel : ViewModelBase
    {
        private readonly ILocalizer _localizer;
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;
        private readonly IRepository<Airport> _airportRepository;
        private readonly AirportMenuService _airportMenuService;
        private readonly FlightService _flightService;
        private readonly SaleViewModel _saleViewModel;
        private readonly ParkingService _parkingService;
        private readonly BarcodeService _barcodeService;

        /// <summary>
        /// Null means no status to show; SetCode sets it, usually with the result of the last typed
        /// entry.
        /// </summary>
        private EnterFlightResultCode? _code;
        private string _finalDestination;
        private string _flightNumber;
        private TileGroupSource _items;
        /// <summary>
        /// Callbacks run in registration order by RaiseAirportFinihsed; nothing in this class
        /// removes them, so each one added stays for the view model's lifetime and is called again
        /// on every later finish.
        /// </summary>
        private List<Action<bool>> _airportFinishedActions = new List<Action<bool>>();
        private bool _scanFinalDestinationBoardingPass;
        private bool _scannedBoardingPassDestDoesNotMatchGlobalStateDest;
        private ICommand _loadTicketInfoCommand;
        private PosTicketFlightInfo _result;

        public AirportSaleViewModel(ILocalizer localizer, IGlobalState globalState, ILogService logService,
            IRepository<Airport> airportRepository, AirportMenuService airportMenuService, FlightService flightService,
            SaleViewModel saleViewModel, ParkingService parkingService, BarcodeService barcodeService)
        {
            _localizer = localizer;
            _globalState = globalState;
            _logService = logService;
            _airportRepository = airportRepository;
            _airportMenuService = airportMenuService;
            _flightService = flightService;
            _saleViewModel = saleViewModel;
            _parkingService = parkingService;
            _barcodeService = barcodeService;

            // The menu service gets this instance before Build is called, so the tiles it builds
            // can call back into this view model.
            _airportMenuService.SetViewModel(this);

            FinalDestination = _globalState.AirportCode;
            Items = _airportMenuService.Build();

            LoadTicketInfoCommand = new Command(() =>
            {
                // An empty entry does nothing; a null FlightNumber, which SetCode leaves behind,
                // skips the lookup.
                if (FlightNumber != null)
                {
                    // The flight number is read here before SetCode, which clears FlightNumber, so
                    // the lookup still sees what was typed.
                    var enterFlightResult = _flightService.GetFlightInfoFromInput(FlightNumber);
                    SetCode(enterFlightResult.EnterFlightResultCode);

                    // Any code other than Ok stays in Code for the view and nothing else happens.
                    if (enterFlightResult.EnterFlightResultCode == Ok)
                    {
                        if (ScanFinalDestinationBoardingPass)
                        {
                            // string.Equals is ordinal and case-sensitive, so "AMS" against "ams"
                            // counts as a mismatch and the flight is not taken.
                            if (enterFlightResult.FlightInfo.DestinationCode.Equals(FinalDestination))
                            {
                                SetNotMatchFinalDestination(false);
                                SetResultAndClose(enterFlightResult.FlightInfo);
                            }
                            else
                            {
                                // The flight is held back and only the mismatch flag is set;
                                // Result and the finished actions are left untouched.
                                SetNotMatchFinalDestination(true);
                            }
                        }
                        else
                        {
                            SetNotMatchFinalDestination(false);
                            SetResultAndClose(enterFlightResult.FlightInfo);
                        }
                    }
                }
            });
        }

        public EnterFlightResultCode? Code
        {
            get => _code;
            set
            {
                // Equals on the nullable values treats null and null as equal, so clearing an
                // already cleared code raises nothing.
                if (Equals(Code, value)) return;
                _code = value;
                RaisePropertyChanged(nameof(Code));
            }
        }

        public string FinalDestination
        {
            get => _finalDestination;
            set
            {
                if (string.Equals(_finalDestination, value, StringComparison.Ordinal)) return;
                _finalDestination = value;
                RaisePropertyChanged(nameof(FinalDestination));
            }
        }

        public string FlightNumber
        {
            get => _flightNumber;
            set
            {
                if (string.Equals(_flightNumber, value, StringComparison.Ordinal)) return;
                _flightNumber = value;
                RaisePropertyChanged(nameof(FlightNumber));
            }
        }

        public TileGroupSource Items
        {
            get => _items;
            set
            {
                if (Equals(_items, value)) return;
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool ScanFinalDestinationBoardingPass
        {
            get => _scanFinalDestinationBoardingPass;
            set
            {
                if (_scanFinalDestinationBoardingPass == value) return;
                _scanFinalDestinationBoardingPass = value;
                RaisePropertyChanged(nameof(ScanFinalDestinationBoardingPass));
            }
        }

        public bool ScannedBoardingPassDestDoesNotMatchGlobalStateDest
        {
            get => _scannedBoardingPassDestDoesNotMatchGlobalStateDest;
            set
            {
                if (_scannedBoardingPassDestDoesNotMatchGlobalStateDest == value) return;
                _scannedBoardingPassDestDoesNotMatchGlobalStateDest = value;
                RaisePropertyChanged(nameof(ScannedBoardingPassDestDoesNotMatchGlobalStateDest));
            }
        }

        public ICommand LoadTicketInfoCommand
        {
            get => _loadTicketInfoCommand;
            private set
            {
                if (Equals(_loadTicketInfoCommand, value)) return;
                _loadTicketInfoCommand = value;
                RaisePropertyChanged(nameof(LoadTicketInfoCommand));
            }
        }

        public PosTicketFlightInfo Result
        {
            get => _result;
            private set
            {
                if (Equals(_result, value)) return;
                _result = value;
                RaisePropertyChanged(nameof(Result));
            }
        }

        /// <summary>
        /// Callers register here to learn when the airport step ends; the bool is true only when
        /// Result holds the flight data to use.
        /// </summary>
        public void AddAirportFinishedAction(Action<bool> airportFinishedAction)
        {
            _airportFinishedActions.Add(airportFinishedAction);
        }

        public void LoadFlightInfo(string barcode)
        {
            PosTicketFlightInfo flightInfo = null;

            // Any exception from reading the barcode is logged and not rethrown, so a bad scan
            // ends up in the Invalid branch below.
            try
            {
                flightInfo = _flightService.GetFlightInfoFromScan(barcode);
            }
            catch (Exception exception)
            {
                _logService.Exception<AirportSaleViewModel>(exception, false, nameof(LoadFlightInfo));
            }

            if (flightInfo != null)
            {
                _logService.Information<AirportSaleViewModel>(
                    $"Flight info: {flightInfo.DepartureCode}, {flightInfo.DestinationCode}", nameof(LoadFlightInfo));

                // This is the same destination check as the typed path, so both inputs follow the
                // same arrival rule.
                if (ScanFinalDestinationBoardingPass)
                {
                    if (flightInfo.DestinationCode.Equals(FinalDestination))
                    {
                        SetNotMatchFinalDestination(false);
                        SetResultAndClose(flightInfo);
                    }
                    else
                    {
                        SetNotMatchFinalDestination(true);
                    }
                }
                else
                {
                    SetResultAndClose(flightInfo);
                }
            }
            else
            {
                // Covers both a failed read and a service that returned no data.
                SetCode(Invalid);
            }
        }

        public void RaiseAirportFinihsed(bool success)
        {
            // Each callback runs synchronously in the order added; one that throws stops the ones
            // after it.
            _airportFinishedActions.ForEach(x => { x.Invoke(success); });
        }


        public void AirportNoBoardingCardSale()
        {
            // Clears the status and typed number before reporting that the step ended without
            // flight data.
            SetCode();
            RaiseAirportFinihsed(false);
        }

        public async Task Back()
        {
            SetCode();
            // Clearing the sale before RaiseSaleFinished means listeners see no sale when they are
            // notified.
            _saleViewModel.Sale = null;
            _saleViewModel.RaiseSaleFinished();
        }

        public void AirportArrivalSale()
        {
            SetCode();

            // Switches to the arrival tiles and turns on the destination check for later entries
            // and scans.
            Items = BuildArrivalMenu();
            ScanFinalDestinationBoardingPass = true;

            // The setters raise only on a change; these calls notify the view even when the values
            // were already set.
            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(ScanFinalDestinationBoardingPass));
        }

        public async Task AirportTransactionFromHold()
        {
            SetCode();
            // Restore gets the current sale; a null result means nothing was restored, and then no
            // finished action runs.
            var sale = await _parkingService.Restore(_saleViewModel.Sale);

            if (sale != null)
            {
                _saleViewModel.SetSale(sale);
                // Reports false because the restored sale comes without new flight data in Result.
                RaiseAirportFinihsed(false);
            }
        }

        public TileGroupSource BuildArrivalMenu()
        {
            // The first tile goes back to the airport menu and gets a null label with a true flag;
            // the second takes the no-boarding-pass path.
            return new TileGroupSource(new List<TileMenuItem>
            {
                new TileMenuItem(() => { BackToAirportMenu(); }, null, true),
                new TileMenuItem(() => { AirportNoBoardingPass(); }, _localizer.Translate("AirportNoBoardingPass"))
            });
        }

        public void BackToAirportMenu()
        {
            SetCode();

            // Rebuilds the standard menu and turns off arrival mode, clearing the mismatch flag so
            // no warning stays on screen.
            Items = _airportMenuService.Build();
            SetNotMatchFinalDestination(false);
            ScanFinalDestinationBoardingPass = false;

            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(ScanFinalDestinationBoardingPass));
        }

        public void AirportNoBoardingPass()
        {
            SetCode();

            // Looks up the airport matching the configured airport code; with no match the name
            // stays null, but DestinationCode is still the configured code.
            var currentAirport = _airportRepository.GetAll(x => x.AirportCode == _globalState.AirportCode).FirstOrDefault();
            var finaltDestination = currentAirport?.AirportName;
            // Marks the result as an arrival sale with no flight number, so the sale goes on
            // without a boarding pass.
            Result = new PosTicketFlightInfo
            {
                ArrivalSale = true,
                Destination = finaltDestination,
                DestinationCode = _globalState.AirportCode
            };
            RaiseAirportFinihsed(true);
        }

        /// <summary>
        /// With no argument the code becomes null; every call clears FlightNumber, e.g.
        /// SetCode(Invalid) shows the Invalid status with an empty entry field.
        /// </summary>
        public void SetCode(EnterFlightResultCode? code = default)
        {
            FlightNumber = null;

            Code = code;
            // Raised explicitly so the view refreshes even when Code and FlightNumber did not
            // change.
            RaisePropertyChanged(nameof(Code));
            RaisePropertyChanged(nameof(FlightNumber));
        }

        /// <summary>
        /// True means the scanned destination did not match FinalDestination; false clears the
        /// warning.
        /// </summary>
        private void SetNotMatchFinalDestination(bool match)
        {
            ScannedBoardingPassDestDoesNotMatchGlobalStateDest = match;
            RaisePropertyChanged(nameof(ScannedBoardingPassDestDoesNotMatchGlobalStateDest));
        }

        /// <summary>
        /// FinalDestination goes back to the configured airport code; the finished actions are
        /// kept.
        /// </summary>
        public void Reset()
        {
            Items = _airportMenuService.Build();
            Code = null;
            Result = null;
            FinalDestination = _globalState.AirportCode;
            FlightNumber = null;
            ScanFinalDestinationBoardingPass = false;
            ScannedBoardingPassDestDoesNotMatchGlobalStateDest = false;
        }

        private void SetResultAndClose(PosTicketFlightInfo info)
        {
            // Result is set before the finished actions run, so handlers that get true can read
            // it.
            Result = info;
            SetCode();
            RaiseAirportFinihsed(true);
        }

        private void AddEnterBarcodeItem(TileMenuSource menu)
        {
            // Adds a tile that opens barcode entry through BarcodeService; the label is a fixed
            // English string.
            menu.AddMenuItem(async () => { await _barcodeService.EnterBarcode(); }, "Enter barcode");
        }
    }
}
