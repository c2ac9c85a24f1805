/*
 * Runs the payment screen for a self-checkout sale. On initialization it waits briefly, loads the
 * payment types for the open amount, takes a pin-pad payment for the sale, then stores and prints
 * the ticket. A declined payment, a failed store-and-print or an exception each shows a translated
 * failure message and returns to the sale screen with the same sale. On success it hides the
 * totals, drops the sale, waits a few seconds and navigates home.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services.SaleServices;

namespace Lantetec.SelfCheckout.ViewModels
{
    public class PaymentViewModel : SelfCheckoutViewModel
    {
        private readonly IGlobalState _globalState;
        private readonly INavigationService _navigationService;
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly PaymentService _paymentService;
        private readonly PayService _payService;
        private readonly PaymentTypesService _paymentTypesService;
        private bool _showTotalInformation;
        private IList<PaymentType> _paymentTypes;
        private PaymentType _paymentType;

        public PaymentViewModel(IGlobalState globalState, 
            INavigationService navigationService, 
            ILogService logService, 
            IDialogService dialogService, 
            CommandFactory commandFactory,
            PaymentService paymentService,
            PayService payService, 
            SessionManager sessionManager,
            CartService cartService,
            PaymentTypesService paymentTypesService)
            : base(navigationService, globalState, sessionManager, commandFactory, cartService)
        {
            _globalState = globalState;
            _navigationService = navigationService;
            _logService = logService;
            _dialogService = dialogService;
            _paymentService = paymentService;
            _payService = payService;
            _paymentTypesService = paymentTypesService;
        }

        /// <summary>
        /// Amount still due. For example, a total of 12.50 with 5.00 paid gives 7.50; with no sale
        /// the result is 0.
        /// </summary>
        public decimal Open => (Sale?.TotalAmount - Sale?.TotalPaid) ?? 0;

        public bool ShowTotalInformation
        {
            get => _showTotalInformation;
            private set
            {
                // Also notifies ShowFlightBar, because that value is computed from this flag;
                // setting an unchanged value raises nothing.
                if (_showTotalInformation != value)
                {
                    _showTotalInformation = value;
                    RaisePropertyChanged("ShowFlightBar");
                    RaisePropertyChanged("ShowTotalInformation");
                }
            }
        }

        public IList<PaymentType> PaymentTypes
        {
            get => _paymentTypes;
            private set => SetProperty(ref _paymentTypes, value);
        }

        public PaymentType PaymentType { get => _paymentType; 
            set => SetProperty(ref _paymentType, value);
        }

        /// <summary>
        /// True only when the sale carries flight info and totals are being displayed.
        /// </summary>
        public bool ShowFlightBar => (Sale?.HasFlightInfo ?? false) && ShowTotalInformation;

        public override async Task InitializeAsync()
        {
            // Totals are displayed from the start of the payment flow.
            ShowTotalInformation = true;
            var successfullPayment = false;
            try
            {
                // Fixed three-second pause before payment types are loaded and the pin pad is
                // started.
                await Task.Delay(3000);

                // The payment types depend on the sale and its open amount, and are passed on to
                // the payment call below.
                PaymentTypes = await _paymentTypesService.GetPaymentTypes(Sale, Open);

                // Take a Payment
                var result = await _paymentService.PayAndValidate(
                    Sale,
                    PaymentType.PinPad(),
                    PaymentTypes,
                    Sale.TotalAmount,
                    Open,
                    null,
                    pinpadResult => { }
                );

                // A failed payment goes back to the sale screen with the same sale, so the
                // customer can continue.
                if (!result.Success)
                {
                    await _dialogService.MessageTranslated("PaymentFailed", "Message");

                    await _navigationService.NavigateAsync<SaleViewModel>(x =>
                    {
                        x.Sale = Sale;
                    });

                    return;
                }

                // Storing and printing runs on a thread-pool thread; its outcome is read only
                // after this await.
                await Task.Run(async () =>
                {
                    successfullPayment = await _payService.StoreAndPrintAsync(Sale, false);
                });

                if (successfullPayment)
                {
                    ShowTotalInformation = false;
                    RaisePropertyChanged("ShowFlightBar");
                    // The sale is dropped once it has been stored, which also makes Open evaluate
                    // to 0.
                    Sale = null;
                    
                    // Four-second pause on the completed screen before returning home.
                    await Task.Delay(4000);

                    await _navigationService.NavigateHome(_globalState);
                }
                else
                {
                    await _dialogService.MessageTranslated("PaymentFailed", "Message");

                    await _navigationService.NavigateAsync<SaleViewModel>(x =>
                    {
                        x.Sale = Sale;
                    });
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; after that the same failure path as a
                // declined payment runs.
                _logService.Error<PaymentViewModel>(e.Message, nameof(InitializeAsync));

                await _dialogService.MessageTranslated("PaymentFailed", "Message");

                await _navigationService.NavigateAsync<SaleViewModel>(x =>
                {
                    x.Sale = Sale;
                });
            }
        }


    }
}
