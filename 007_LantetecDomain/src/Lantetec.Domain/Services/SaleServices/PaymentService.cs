/*
 * Runs one payment on a point-of-sale sale from check to final balance. PayAndValidate first calls
 * ValidateBeforePay. While an amount is still open, it may drive the card terminal through
 * HandlePinPad, open the drawer and convert foreign cash, and redeem loyalty points, then books
 * the payment through the sale engine's static Pay. A failed terminal or loyalty step adds an
 * unsuccessful Payment to the sale and returns early. Every other path ends in CheckAndValidate,
 * which books change and rounding lines for an overpayment and reports whether the paid amount
 * equals the total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Xamarin.Forms;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services.SaleServices
{
    /// <summary>
    /// Keeps no per-sale state: the Sale passed to each call is mutated in place through its
    /// Payments list and IsFinished flag.
    /// </summary>
    public class PaymentService
    {
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly ILogService _logService;
        private readonly DrawerService _drawerService;
        private readonly IRepository<Currency> _currencyRepository;
        private readonly IGlobalState _globalState;
        private readonly LoyaltyService _loyaltyService;
        private readonly CustomerService _customerService;
        private readonly PrintHelperService _printHelperService;

        public PaymentService(ILocalizer localizer, IDialogService dialogService, ILogService logService, DrawerService drawerService,
            IRepository<Currency> currencyRepository, IGlobalState globalState, LoyaltyService loyaltyService, CustomerService customerService, PrintHelperService printHelperService)
        {
            _localizer = localizer;
            _dialogService = dialogService;
            _logService = logService;
            _drawerService = drawerService;
            _currencyRepository = currencyRepository;
            _globalState = globalState;
            _loyaltyService = loyaltyService;
            _customerService = customerService;
            _printHelperService = printHelperService;
        }

        /// <summary>
        /// Returns Success only when the sale ends fully paid, so a valid partial payment still
        /// gives false; Currency is set only for a cash payment in a non-default currency.
        /// </summary>
        public async Task<PayResult> PayAndValidate(Sale sale, PaymentType paymentType,
            IEnumerable<PaymentType> paymentTypes, decimal? amountToPay, decimal open, decimal? toBurn = null,
            Action<PinPadInfo> pinpadSuccess = null, Action<PinPadInfo> pinpadError = null)
        {
            if (!await ValidateBeforePay(amountToPay, sale, paymentType, toBurn))
                return new PayResult { Success = false };

            Currency currency = null;
            // A zero open amount books nothing and only marks the sale finished before the balance
            // check.
            if (open != 0)
            {
                // Reached only with a non-zero open amount; a zero entry is rejected here, but a
                // null amountToPay passes and is dereferenced with .Value further on.
                if (amountToPay == 0)
                {
                    _dialogService.ToastLong(_localizer.Translate("AmountToPayIsZero"));
                    return new PayResult { Success = false };
                }

                string cardName = null;
                string otherPaymentProviderSaleGuid = null;
                string originalCardName = null;
                string eftResultData = null;
                string eftTransactionIdentifier = null;
                string terminalId = null;
                bool eftSignatureRequired = false;
                EftProviderType providerType = default(EftProviderType);
                List<PrintLineBase> eftPrintLines = new List<PrintLineBase>();

                _logService.Information(this, $"Pay {amountToPay} with {paymentType}", "PayAndValidate", ("SaleGuid", sale.Guid.ToString()));

                var paymentInfo = new PaymentInfo { PaymentTypeId = paymentType.Id, AmountToPay = amountToPay, EftProviderType = paymentType.EftProviderType };
                // The PaymentInfo is published to global state before any terminal call, and the
                // same instance is stored again once WasEftInitiated is set.
                _globalState.PaymentInfo = paymentInfo;

                if (paymentType.PayWithPinPad)
                {
                    paymentInfo.WasEftInitiated = true;
                    _globalState.PaymentInfo = paymentInfo;
                    PinPadInfo pinPadInfo = await HandlePinPad(sale, amountToPay, paymentType.Name, EftPaymentType.Pay, paymentType.EftConfiguration);
                    providerType = pinPadInfo.ProviderType;
                    cardName = pinPadInfo.CardName;
                    otherPaymentProviderSaleGuid = pinPadInfo.CardName;
                    originalCardName = pinPadInfo.OriginalCardName;
                    eftResultData = pinPadInfo.EftResultData;
                    eftTransactionIdentifier = pinPadInfo.EftTransactionIdentifier;
                    terminalId = pinPadInfo.TerminalId;

                    // A declined or failed terminal payment is still recorded, as an unsuccessful
                    // Payment carrying the terminal's receipt lines and identifiers. The method
                    // then returns before CheckAndValidate runs.
                    if (!pinPadInfo.Success)
                    {
                        Payment payment = new Payment { Amount = amountToPay.Value, IsSuccess = false, PaymentType = paymentType, Remark = pinPadInfo.ErrorMessage ?? cardName, EftPrintLines = pinPadInfo.EftPrintLines, CardName = pinPadInfo.OriginalCardName, MappedCardName = pinPadInfo.CardName, EftTransactionIdentifier = pinPadInfo.EftTransactionIdentifier, PaymentResultData = pinPadInfo.EftResultData, ProviderType = (int?)pinPadInfo.ProviderType, TerminalId = pinPadInfo.TerminalId };
                        sale.Payments.Add(payment);
                        pinpadError?.Invoke(pinPadInfo);
                        return new PayResult { Success = false };
                    }
                    
                    eftSignatureRequired = pinPadInfo.EftSignatureRequired;
                    eftPrintLines = pinPadInfo.EftPrintLines;
                    pinpadSuccess?.Invoke(pinPadInfo);
                }

                // amountHolder keeps the amount as entered, before any currency conversion, and is
                // passed to Pay alongside the converted amount.
                decimal amountHolder = amountToPay ?? 0;
                if (paymentType.PaymentTypeCategory == PaymentTypeCategory.Cash)
                {
                    await _drawerService.OpenDrawer(false);
                    // Only non-default currencies are searched, so a payment type bound to the
                    // default currency, or to none, leaves currency null and the amount
                    // unconverted.
                    List<Currency> currencies = _currencyRepository.GetAll(c => !c.IsDefault).ToList();
                    currency = currencies.FirstOrDefault(c => c.CurrencyId == paymentType.CurrencyId);

                    if (currency != null)
                    {
                        amountToPay = amountToPay.Value.FromCurrency(currency.ExchangeRate);
                        // If the entered foreign amount equals the open amount expressed in that
                        // currency, the exact open amount is booked. Example: open 10.00 shows as
                        // 9.35 in the foreign currency, so entering 9.35 books 10.00 rather than
                        // whatever FromCurrency returns for 9.35.
                        if (open.ToCurrency(currency.ExchangeRate, currency.RoundUnit) == amountHolder)
                            amountToPay = open;
                        cardName = amountToPay.Value.FormatNumberString() + " " + currency.Symbol;
                        _logService.Information(this, $"Currency cash payment: {amountToPay} in {currency.Description} is {amountToPay}", "PayAndValidate");
                    }
                }

                if (sale.HasLoyaltyCard && paymentType.PaymentTypeCategory == PaymentTypeCategory.Loyalty)
                {
                    // Points are redeemed before the payment is booked; toBurn must be non-null
                    // for loyalty payments or .Value throws.
                    bool success = await _loyaltyService.RedeemPointsAsync(sale.Card.Barcode, toBurn.Value);
                    if (!success)
                    {
                        sale.Payments.Add(new Payment { IsSuccess = false, Amount = amountToPay.Value, PaymentType = paymentType, LoyaltyCardBarcode = sale.Card.Barcode, SchemaId = sale.Card.SchemaId, BurnedPoints = toBurn.Value, CustomerId = sale.Customer?.Id ?? 0 });
                        return new PayResult { Success = false };
                    }
                }

                // The sale engine's Pay adds the payment to the sale; the card, terminal, loyalty
                // and customer details collected above are passed straight through to it.
                Alvono.SaleEngine.Services.PaymentService.Pay(sale, amountToPay.Value, amountHolder, paymentType, cardName, eftPrintLines, eftSignatureRequired, eftTransactionIdentifier,
                    originalCardName, otherPaymentProviderSaleGuid, eftResultData, providerType, terminalId, toBurn, sale.Card?.Barcode, sale.Customer?.Id, sale.Card?.SchemaId);

                cardName = null;
                eftTransactionIdentifier = null;
                originalCardName = null;
                otherPaymentProviderSaleGuid = null;
                eftResultData = null;
                terminalId = null;
                eftPrintLines = null;
            }
            else
            {
                sale.IsFinished = true;
            }

            // Runs after both the paid and the finished path, so change or rounding lines are
            // added whenever the sale is now overpaid.
            bool success2 = await CheckAndValidate(sale, paymentTypes);
            return new PayResult { Success = success2, Currency = currency };
        }

        public async Task<PayResult> Reprint(PaymentType paymentType)
        {
            decimal amountToPay = 0M;
            // Reprint needs no sale or amount; HandlePinPad uses them only for EftPaymentType.Pay.
            PinPadInfo pinPadInfo = await HandlePinPad(null, amountToPay, paymentType.Name, EftPaymentType.Reprint, paymentType.EftConfiguration);
            // A failure is shown only when it carries a message. A failure without one falls
            // through and can still print any lines the terminal returned.
            if (!pinPadInfo.Success && !string.IsNullOrEmpty(pinPadInfo.ErrorMessage))
            {
                await _dialogService.ShowOk(pinPadInfo.ErrorMessage, FontIconEnum.InfoSmall, _localizer.Translate("ReprintFailed"));
            }
            else if (pinPadInfo.EftPrintLines != null && pinPadInfo.EftPrintLines.Any())
            {
                // The terminal's receipt lines are printed under a centred translated COPY header
                // and a blank line.
                var printLines = new List<PrintLineBase>();
                printLines.Add(new PrintLineText { Center = new PrintObject { Text = _localizer.Translate("COPY") } });
                printLines.Add(new PrintLineEmpty());
                printLines.AddRange(pinPadInfo.EftPrintLines);
                await _printHelperService.PrintWithRetry(printLines);
            }
            return new PayResult { Success = pinPadInfo.Success };
        }

        public async Task<bool> ValidateBeforePay(decimal? amountToPay, Sale sale, PaymentType paymentType, decimal? toBurn = null)
        {
            // A payment type that cannot be combined must cover the whole sale total in one entry.
            if (!paymentType.CanCombine && amountToPay != sale?.TotalAmount)
            {
                await _dialogService.Message(_localizer.Translate("CannotCombinePaymentType"), _localizer.Translate("Warning"), "");
                return false;
            }

            // Loyalty payments need the card to hold at least the points to burn; toBurn must be
            // non-null here too.
            if (sale.HasLoyaltyCard && paymentType.PaymentTypeCategory == PaymentTypeCategory.Loyalty && sale.Card.Points < toBurn.Value)
            {
                await _dialogService.Message(_localizer.Translate("NotEnoughPoints"), _localizer.Translate("Warning"), "");
                return false;
            }
            if (paymentType.IsForCustomer && sale.Customer == null)
            {
                // A customer-only payment type prompts a customer search; cancelling it (null
                // result) blocks the payment.
                var result = await _customerService.SearchCustomer(sale, true);
                if (result == null)
                    return false;
            }

            return true;
        }

        private async Task<bool> CheckAndValidate(Sale sale, IEnumerable<PaymentType> paymentTypes)
        {
            await CheckForIssue(sale, paymentTypes);
            return ValidatePaidAmount(sale);
        }

        /// <summary>
        /// Exact decimal equality: any remaining open amount, or an overpayment that
        /// CheckAndValidate did not offset, gives false.
        /// </summary>
        public bool ValidatePaidAmount(Sale sale)
        {
            return sale.TotalAmount == sale.TotalPaid;
        }

        private async Task CheckForIssue(Sale sale, IEnumerable<PaymentType> paymentTypes)
        {
            // Only an overpayment is handled; an underpaid sale is left for further payments.
            if (sale.TotalAmount < sale.TotalPaid)
            {
                Currency defaultCurrency = _currencyRepository.GetAll().FirstOrDefault(c => c.IsDefault);
                decimal amount = sale.TotalPaid - sale.TotalAmount;
                // The overpayment is passed through ToCurrency with a rate of 1 and the default
                // currency's round unit; the gap from the raw amount becomes a separate rounding
                // line. Example: total 47.30, paid 50 gives 2.70; if ToCurrency returned 2.75, a
                // -2.75 change line and a +0.05 rounding line together make -2.70.
                decimal toIssue = amount.ToCurrency(1m, defaultCurrency?.RoundUnit);
                decimal roundingDifference = toIssue - amount;

                if (toIssue != 0)
                {
                    string message = _localizer.Translate("Total") + ": " + sale.TotalAmount.FormatCurrencyString() + "\n" +
                        _localizer.Translate("Paid") + ": " + sale.TotalPaid.FormatCurrencyString() + "\n" +
                        string.Format(_localizer.Translate("AmountToIssue"), toIssue.FormatCurrencyString());
                    await _dialogService.ShowOk("", FontIconEnum.TickSmall, message);
                    // Change is booked as a negative payment on the Cash payment type, after the
                    // cashier has acknowledged the dialog.
                    Alvono.SaleEngine.Services.PaymentService.Pay(sale, -toIssue, -toIssue, paymentTypes.FirstOrDefault(t => t.Id == (int)PaymentTypeEnum.Cash));
                }

                if (roundingDifference != 0)
                {
                    // The rounding line also uses the Cash payment type, with a translated
                    // rounding remark.
                    Alvono.SaleEngine.Services.PaymentService.Pay(sale, roundingDifference, roundingDifference, paymentTypes.FirstOrDefault(t => t.Id == (int)PaymentTypeEnum.Cash), _localizer.Translate("RoundingDiff"));
                }
            }
        }

        private async Task<PinPadInfo> HandlePinPad(Sale sale, decimal? amountToPay, string paymentProviderName, EftPaymentType type, string eftConfig = null)
        {
            try
            {
                // The current tick count serves as the terminal reference for this request.
                string pinPadRef = DateTime.Now.Ticks.ToString();
                // The terminal service is resolved by payment provider name through the
                // Xamarin.Forms DependencyService.
                IPinPadService pinPadService = DependencyService.Get<IPinPadFactory>().GetPinPadService(paymentProviderName);
                EftPaymentRequest request = null;
                EftPaymentResult eftPaymentResult = null;

                if (type == EftPaymentType.Pay)
                {
                    // eftConfig falls back to the terminal id in global state when the payment
                    // type has no EFT configuration.
                    request = new EftPaymentRequest((amountToPay).Value, GlobalConstants.CurrencyShortName, pinPadRef, sale.DeviceOrderNumber, sale.Guid, eftConfig ?? _globalState.TID);
                    eftPaymentResult = await pinPadService.StartPaymentProcess(request);
                }
                else if (type == EftPaymentType.Reprint)
                {
                    // A terminal without reprint support reports it as NotSupported; any other
                    // reprint exception becomes an error result instead of propagating.
                    try
                    {
                        eftPaymentResult = await pinPadService.Reprint();
                    }
                    catch (NotImplementedException)
                    {
                        eftPaymentResult = new EftPaymentResult { HasError = true, ErrorType = PaymentErrorType.NotSupported, ErrorMessage = _localizer.Translate("NotSupported") };
                    }
                    catch (Exception ex)
                    {
                        eftPaymentResult = new EftPaymentResult { HasError = true, ErrorMessage = ex.Message };
                    }
                }

                // Any type other than Pay or Reprint leaves eftPaymentResult null; this line then
                // throws and the outer catch returns a failed PinPadInfo.
                _logService.Information(this, $"Pinpad result: HasError {eftPaymentResult.HasError}, ResultCode {eftPaymentResult.ResultCode}, ResultString {eftPaymentResult.ResultString}, ErrorMsg {eftPaymentResult.ErrorMessage}", "HandlePinPad");

                // Receipt lines are printed here only for errors; on success they are returned in
                // EftPrintLines for the caller to handle.
                if (eftPaymentResult.HasError && eftPaymentResult.EftReceiptLinesToPrint != null && eftPaymentResult.EftReceiptLinesToPrint.Any())
                {
                    await _printHelperService.PrintWithRetry(eftPaymentResult.EftReceiptLinesToPrint);
                }

                string text = null;
                // Known error types get translated messages; any other error passes the terminal's
                // own message on.
                if (eftPaymentResult.HasError)
                {
                    if (eftPaymentResult.ErrorType == PaymentErrorType.ActivityNotFound)
                    {
                        text = _localizer.Translate("MsgPaymentActivityNotFound");
                    }
                    else if (eftPaymentResult.ErrorType == PaymentErrorType.NotSupported)
                    {
                        text = _localizer.Translate("NotSupported");
                    }
                    else
                    {
                        text = eftPaymentResult.ErrorMessage;
                    }
                    _logService.Warning(this, eftPaymentResult.ResultString + ", msg: " + text, "HandlePinPad");
                }

                // CardName is the card brand, or an empty string when none was reported. With
                // exactly one configured EFT provider its type is used as is; otherwise Single
                // must find exactly one provider by name, or it throws into the catch below.
                return new PinPadInfo
                {
                    Success = !eftPaymentResult.HasError,
                    CardName = (!string.IsNullOrEmpty(eftPaymentResult.CardBrand)) ? (eftPaymentResult.CardBrand ?? "") : "",
                    EftPrintLines = eftPaymentResult.EftReceiptLinesToPrint,
                    EftSignatureRequired = eftPaymentResult.EftSignatureRequired,
                    ErrorMessage = text,
                    EftTransactionIdentifier = eftPaymentResult.EftTransactionIdentifier,
                    OriginalCardName = eftPaymentResult.CardName,
                    EftResultData = eftPaymentResult.ResponseData,
                    TerminalId = eftPaymentResult.TerminalID,
                    ProviderType = ((_globalState.EftProviders.Count == 1) ? _globalState.EftProviders.First().ProviderType : _globalState.EftProviders.Single(x => x.Name == paymentProviderName).ProviderType)
                };
            }
            catch (Exception ex2)
            {
                // Every unexpected failure, including terminal exceptions during Pay, becomes an
                // unsuccessful result whose message is the full exception text.
                _logService.Exception(this, ex2, false, "HandlePinPad");
                return new PinPadInfo
                {
                    Success = false,
                    ErrorMessage = ex2.ToString()
                };
            }
        }

        /// <summary>
        /// Returns the open amount expressed in the payment currency, plus the currency used, so
        /// the entry can be shown in that currency.
        /// </summary>
        public (decimal, Currency) GetEntryAmount(decimal open, Currency currency, PaymentType paymentType)
        {
            if (currency == null)
            {
                // Unlike PayAndValidate, this lookup includes the default currency.
                List<Currency> currencies = _currencyRepository.GetAll().ToList();
                // -1 marks a missing payment type or currency id, and no lookup is made.
                int currencyId = paymentType?.CurrencyId ?? -1;
                if (currencyId != -1)
                {
                    currency = currencies.FirstOrDefault(c => c.CurrencyId == currencyId);
                }
            }
            // Without a resolved currency the open amount is returned unchanged along with null.
            return (currency != null ? open.ToCurrency(currency.ExchangeRate, currency.RoundUnit) : open, currency);
        }
    }
}
