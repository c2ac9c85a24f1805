/*
 * Sale screen model for the self-checkout flow, driven by barcode events that arrive through
 * Handle. Each scan goes first to the loyalty card handler and, if it is not a card, to the item
 * service. Afterwards UpdateLoyaltyAndTotals recomputes the points to burn and earn from the
 * cached card schema and raises the properties the pay buttons bind to. The pay commands validate
 * the sale through the payment service and open the payment screen with the sale and the chosen
 * payment type. DeleteSelected removes a line and returns home when the cart service says so. All
 * three commands, and every scan not taken as a settings code, extend the session.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Forms;
using Alvono.Forms.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Services.SaleServices.BarcodeProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Lantetec.SelfCheckout.ViewModels
{
    public class SaleViewModel : SelfCheckoutViewModel, IAppMessageReceiver
    {
        private readonly IGlobalState _globalState;
        private readonly INavigationService _navigationService;
        private readonly ILogService _logService;
        private readonly IRepository<CardSchema> _cardSchemaRepository;
        private readonly AddItemService _addItemService;
        private readonly LoyaltyCardBarcodeHandler _loyaltyCardBarcodeHandler;

        /// <summary>
        /// Schema of the sale's loyalty card, cached here. It is loaded when a card is scanned or,
        /// if still empty, when a line is deleted. UpdateLoyaltyAndTotals reads its ratios whenever
        /// the sale has a card.
        /// </summary>
        private CardSchema _cardSchema;
        private ICommand payByCardCommand;
        private ICommand payByLoyaltyPointsCommand;
        private ICommand deleteSelectedCommand;

        public SaleViewModel(
            IGlobalState globalState,
            ILocalizer localizer,
            IAppMessageService appMessageService,
            INavigationService navigationService,
            ILogService logService,
            IDialogService dialogService,
            IRepository<CardSchema> cardSchemaRepository,
            AddItemService addItemService,
            CartService cartService,
            LoyaltyService loyaltyService,
            CustomerService customerService,
            CommandFactory commandFactory,
            SessionManager sessionManager,
            PaymentService paymentService) : base(
                navigationService,
                globalState,
                sessionManager,
                commandFactory,
                cartService)
        {
            _globalState = globalState;
            _navigationService = navigationService;
            _logService = logService;
            _cardSchemaRepository = cardSchemaRepository;
            _addItemService = addItemService;
            // The handler is built here rather than injected, and it shares the repository and
            // services passed to this constructor.
            _loyaltyCardBarcodeHandler = new LoyaltyCardBarcodeHandler(logService, dialogService, localizer, cardSchemaRepository, customerService, loyaltyService);

            this.PayByCardCommand = commandFactory.CreateCommand<SaleViewModel>(
                                        "PayByCard",
                                        async () =>
                                        {
                                            base.SessionManager.ExtendSession();

                                            var paymentType = PaymentType.PinPad();

                                            // Navigation happens only when validation of the full
                                            // sale total for the pin pad payment returns true.
                                            if (await paymentService.ValidateBeforePay(this.Sale.TotalAmount, this.Sale, paymentType))
                                            {
                                                // The initializer hands the payment screen this sale
                                                // and the payment type chosen above.
                                                await _navigationService.NavigateAsync<PaymentViewModel>(
                                                            x =>
                                                            {
                                                                x.Sale = this.Sale;
                                                                x.PaymentType = paymentType;
                                                            });
                                            }
                                        });

            this.PayByLoyaltyPointsCommand = commandFactory.CreateCommand<SaleViewModel>(
                                        "PayByLoyaltyPoints",
                                        async () =>
                                        {
                                            base.SessionManager.ExtendSession();

                                            var paymentType = PaymentType.LoyaltyCard();

                                            // Unlike the card payment, this also passes the points
                                            // amount in ToBurn for validation.
                                            if (await paymentService.ValidateBeforePay(this.Sale.TotalAmount, this.Sale, paymentType, this.ToBurn))
                                            {
                                                await _navigationService.NavigateAsync<PaymentViewModel>(
                                                            x =>
                                                            {
                                                                x.Sale = this.Sale;
                                                                x.PaymentType = paymentType;
                                                            });
                                            }
                                        });

            this.DeleteSelectedCommand = commandFactory.CreateCommand<SaleViewModel>(
                                            "DeleteSelected",
                                            async () =>
                                            {
                                                base.SessionManager.ExtendSession();

                                                // A true result sends the customer home; otherwise
                                                // the remaining sale is re-evaluated for loyalty and
                                                // totals.
                                                if (await cartService.DeleteSelectedLine(Sale))
                                                {
                                                    await _navigationService.NavigateHome(_globalState);
                                                }
                                                else
                                                {
                                                    if (this.Sale.HasLoyaltyCard)
                                                        this._cardSchema = this._cardSchema ?? this._cardSchemaRepository.Find(this.Sale.Card.SchemaId);
                                                    this.UpdateLoyaltyAndTotals();
                                                }
                                            });

            // Only barcode events are subscribed, and each one arrives in Handle with the scanned
            // value as data.
            appMessageService.Subscribe(this, new List<AppEvent>() { AppEvent.Barcode });
        }

        /// <summary>
        /// This is false while there is no sale yet, as well as when the sale has no lines.
        /// </summary>
        public bool HasAnyProducts => this.Sale?.SaleLines.Any() ?? false;

        public ICommand PayByCardCommand
        {
            get { return payByCardCommand; }
            set
            {
                if (Equals(payByCardCommand, value))
                {
                    return;
                }
                payByCardCommand = value;
                RaisePropertyChanged(nameof(PayByCardCommand));
            }
        }

        public ICommand PayByLoyaltyPointsCommand
        {
            get { return payByLoyaltyPointsCommand; }
            set
            {
                if (Equals(payByLoyaltyPointsCommand, value))
                {
                    return;
                }
                payByLoyaltyPointsCommand = value;
                RaisePropertyChanged(nameof(PayByLoyaltyPointsCommand));
            }
        }

        public ICommand DeleteSelectedCommand
        {
            get { return deleteSelectedCommand; }
            set
            {
                if (Equals(deleteSelectedCommand, value))
                {
                    return;
                }
                deleteSelectedCommand = value;
                RaisePropertyChanged(nameof(DeleteSelectedCommand));
            }
        }

        /// <summary>
        /// This requires products, a loyalty card on the sale and the logged user's club card
        /// access code.
        /// </summary>
        public bool BurnPointsAvailable => this.HasAnyProducts
                                            && this.Sale.HasLoyaltyCard
                                            && this._globalState.LoggedUser
                                                .HasAccess(PosAccessCodeEnum.UseClubCardInSales.ToIntString());

        /// <summary>
        /// With products present, this and BurnPointsAvailable are never both true, since one needs
        /// a loyalty card and the other needs its absence.
        /// </summary>
        public bool CreditCardAvailable => this.HasAnyProducts && !this.Sale.HasLoyaltyCard;

        private PosTicketFlightInfo flightInfo;
        /// <summary>
        /// The value is copied into a sale only when CreateNewSale builds it, so it must be set
        /// before InitializeAsync. Setting it later leaves Sale.PosTicketFlightInfo unchanged.
        /// </summary>
        public PosTicketFlightInfo FlightInfo
        {
            get { return flightInfo; }
            set
            {
                if (Equals(flightInfo, value))
                {
                    return;
                }
                flightInfo = value;
                RaisePropertyChanged(nameof(FlightInfo));
            }
        }

        private decimal _toBurn;
        public decimal ToBurn
        {
            get => this._toBurn;
            private set
            {
                if (decimal.Equals(this._toBurn, value))
                {
                    return;
                }

                this._toBurn = value;

                // CanBurnPoints and Balance are computed from ToBurn, so they are raised together
                // with it.
                this.RaisePropertyChanged(nameof(this.CanBurnPoints));
                this.RaisePropertyChanged(nameof(this.Balance));
                this.RaisePropertyChanged(nameof(this.ToBurn));
            }
        }

        public bool CanBurnPoints
        {
            get
            {
                // Without a loyalty card nothing limits burning, so the answer is true.
                if (!(this.Sale?.HasLoyaltyCard ?? false))
                {
                    return true;
                }

                // The comparison is strictly greater: with 100 points and a ToBurn of 100, the
                // result is false.
                return this.Sale.Card
                        .Points > this.ToBurn;
            }
        }

        public decimal Balance
        {
            get
            {
                if (!(this.Sale?.HasLoyaltyCard ?? false))
                {
                    return decimal.Zero;
                }

                // For example, 100 points, 5 earned on this sale and 30 to burn give a balance of
                // 75.
                return this.Sale.Card.Points + this.Sale.Card.EarnedPoints - this.ToBurn;
            }
        }

        public override Task InitializeAsync()
        {
            // A sale already assigned before initialization is kept and only a missing one is
            // created; the header is refreshed in both cases.
            if (Sale == null)
            {
                Sale = CreateNewSale();
            }

            this.Sale.RefreshHeader();

            return Task.CompletedTask;
        }

        private Sale CreateNewSale()
        {
            // Tenant id is always 0 for sales created here; every other identifier comes from the
            // global state and the logged user.
            int tenantId = 0;
            var salesPerson = _globalState.LoggedUser.Id;
            var salesPersonName = _globalState.LoggedUser.Name;
            var shiftId = _globalState.ShiftId;
            var locationId = _globalState.LocationId;
            var deviceId = _globalState.DeviceId;
            var locationNo = _globalState.Location.Number;
            var salesPersonNo = _globalState.LoggedUser.Number;
            var useVat = _globalState.UseVat;

            // Each new sale takes a fresh value from GetNextOrderNumber and starts in the New
            // status with the default price line.
            var newSale = new Sale(tenantId, salesPerson, salesPersonName, shiftId, locationId, deviceId, locationNo, salesPersonNo, useVat: useVat)
            {
                Status = SaleStatus.New,
                PriceLineId = _globalState.DefaultPriceLineId,
                DeviceNumber = _globalState.DeviceNumber,
                DeviceOrderNumber = _globalState.GetNextOrderNumber(),
                PosTicketFlightInfo = FlightInfo
            };

            return newSale;
        }

        public async void Handle(AppEvent appMessage, object data)
        {
            // IsBusy is set before any await and cleared on every path that returns normally,
            // including the settings shortcut.
            this.IsBusy = true;

            // The first scan starts session tracking if it is not already running.
            if (!this.SessionManager.IsRunning)
            {
                this.SessionManager.StartTrackSession();
            }

            // A true result means the settings navigation took the scanned value, so it is not
            // treated as a card or an item.
            if (await _navigationService.NavigateToSettings(data.ToString()))
            {
                this.IsBusy = false;
                return;
            }

            this.SessionManager.ExtendSession();

            try
            {
                // The loyalty handler gets the first chance; the value is processed as an item
                // barcode only when the handler returns false.
                if (!await this._loyaltyCardBarcodeHandler.Handle(data.ToString(), this.Sale))
                {
                    await _addItemService.ProcessItemBarcode(data.ToString(), Sale);
                }
                else
                {
                    // A card scan reloads the schema from the repository, replacing any cached
                    // one, before earned points are calculated with its earn ratio.
                    this._cardSchema = this._cardSchemaRepository.Find(this.Sale.Card.SchemaId);
                    this.Sale.CalculateEarnedLoyaltyPoints(this._cardSchema.EarnRatio);
                }

                this.UpdateLoyaltyAndTotals();
            }
            catch (Exception ex)
            {
                // Failures in card or item handling are logged and swallowed, so IsBusy is still
                // cleared below.
                _logService.Exception<SaleViewModel>(ex);
            }

            this.IsBusy = false;
        }

        /// <summary>The points to burn and earn with the sale's card, and what the pay buttons show, after the sale changed.</summary>
        private void UpdateLoyaltyAndTotals()
        {
            this.RaisePropertyChanged(nameof(this.HasAnyProducts));

            if (this.Sale.HasLoyaltyCard)
            {
                // For example, a burn ratio of 10 on a total of 2.50 gives 25 points to burn.
                // _cardSchema must already be loaded here.
                this.ToBurn = this._cardSchema.BurnRatio * this.Sale.TotalAmount;
                this.Sale.CalculateEarnedLoyaltyPoints(this._cardSchema.EarnRatio);
            }

            // These are raised on every call, including ToBurn, whose setter skips notification
            // when its value is unchanged.
            this.RaisePropertyChanged(nameof(this.BurnPointsAvailable));
            this.RaisePropertyChanged(nameof(this.CreditCardAvailable));
            this.RaisePropertyChanged(nameof(this.ToBurn));
            this.RaisePropertyChanged(nameof(this.Balance));
            this.RaisePropertyChanged(nameof(this.CanBurnPoints));
        }
    }
}
