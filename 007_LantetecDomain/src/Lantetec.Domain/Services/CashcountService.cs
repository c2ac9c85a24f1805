/*
 * Creates and stores a balance (cashcount) POS ticket for a user. It waits until earlier tickets
 * are uploaded and asks for confirmation. It then fetches the balance from the server and may make
 * the user enter counted cash, checking it against the expected amount. It fills in missing shift
 * data, stores the ticket and, on a sign-off in BalanceTotal mode, logs every user out.
 * StoreBalanceReport is the only public entry point. The private helpers run inside its busy
 * indicator and try block, so an exception from any of them is logged and reported as false.
 * Expected and counted cash are summed per currency by GetCashcountTotal and converted with the
 * repository's exchange rates.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Cashcount;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Services
{
    public class CashcountService
    {
        private readonly IBusyService _busyService;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly IGlobalState _globalState;
        private readonly ISyncWebApi _syncWebApi;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IAppMessageService _messageService;
        private readonly ILogService _logService;
        private readonly IPosTicketProcessService _posTicketProcessService;
        private readonly IRepository<Currency> _currencyRepository;
        private readonly IModalPageService _modalPageService;
        private readonly IUserService _userService;
        public CashcountService(IBusyService busyService, IDialogService dialogService, ILocalizer localizer, IGlobalState globalState,
            ISyncWebApi syncWebApi, IPosTicketStorage posTicketStorage, IAppMessageService messageService, ILogService logService,
            IPosTicketProcessService posTicketProcessService, IRepository<Currency> currencyRepository, IModalPageService modalPageService, IUserService userService)
        {
            _busyService = busyService;
            _dialogService = dialogService;
            _localizer = localizer;
            _globalState = globalState;
            _syncWebApi = syncWebApi;
            _posTicketStorage = posTicketStorage;
            _messageService = messageService;
            _logService = logService;
            _posTicketProcessService = posTicketProcessService;
            _currencyRepository = currencyRepository;
            _modalPageService = modalPageService;
            _userService = userService;
        }

        /// <summary>
        /// Returns true only when the ticket was stored. Every early exit returns false: pending
        /// uploads, a declined confirmation, a null server balance, a failed logout or a cancelled
        /// count. BalanceShiftStart is stored without a confirmation dialog.
        /// </summary>
        public async Task<bool> StoreBalanceReport(TicketTypeEnum type, Data.User user, int? shiftId, DateTime? shiftStart)
        {
            try
            {
                _busyService.Start("");

                // CheckUnprocessedPosTickets returns true when tickets are still not uploaded
                // after its retries, and the report is then abandoned.
                if (await CheckUnprocessedPosTickets()) return false;

                if (type == TicketTypeEnum.BalanceSignOff)
                {
                    var ok = await _dialogService.Confirm(_localizer.Translate("ConfirmBalanceSignOff"));
                    if (!ok) return false;
                }

                if (type == TicketTypeEnum.BalanceCheck)
                {
                    var ok = await _dialogService.Confirm(_localizer.Translate("ConfirmBalanceCheck"));
                    if (!ok) return false;
                }


                CashcountType cashcountType;
                // Maps the ticket type to the server's cashcount kind. Any other ticket type
                // throws, which the catch block turns into false.
                switch (type)
                {
                    case TicketTypeEnum.BalanceShiftStart:
                        cashcountType = CashcountType.ShiftStart;
                        break;
                    case TicketTypeEnum.BalanceSignOff:
                        cashcountType = CashcountType.ShiftEnd;
                        break;
                    case TicketTypeEnum.BalanceCheck:
                        cashcountType = CashcountType.BalanceCheck;
                        break;
                    default:
                        throw new InvalidOperationException($"Unknown balance report type {type}");
                }

                var balance = await _syncWebApi.GetCashcount(cashcountType, user.Id);

                if (balance == null)
                {
                    _logService.Debug(this, "Balance from server is null", nameof(StoreBalanceReport));
                    await _dialogService.MessageTranslated("OperationFailed");
                    return false;
                }
                // The balance object is added to the ticket here, but its shift and cash fields
                // are still filled in below, before the ticket is stored.
                var posTicket = PosTicketBuilder.CreatePosTicket(_globalState, type, user.Id, user.Name, user.Number);
                posTicket.Objects.Add(balance);
                // The ticket keeps its builder-assigned shift unless a shift id was passed in.
                if (shiftId.HasValue) posTicket.ShiftId = shiftId.Value;


                // In BalanceTotal mode a sign-off closes the till for everyone. All other
                // logged-in users are logged out before anything is stored, and the first failed
                // logout aborts the report.
                if (type == TicketTypeEnum.BalanceSignOff && _globalState.CashcountMode == CashcountModeEnum.BalanceTotal)
                {
                    if (!await LogoutOtherUsers(user)) return false;
                }

                // Counting is asked only at sign-off and shift start, and only when an enforcement
                // mode is set. Closing the count page without a result aborts the report.
                if (type == TicketTypeEnum.BalanceSignOff || type == TicketTypeEnum.BalanceShiftStart)
                {
                    if (_globalState.EnforceEnterAmount != EnforceEnterAmountEnum.None)
                    {
                        if ((await AskCashcount(balance, user.Number)) == false)
                        {
                            return false;
                        }
                    }
                }


                // set shift start if null; it can happen that balance sign-off report is really first report because
                // logged-in user have not done any sales
                if (balance.ShiftStart == DateTime.MinValue)
                {
                    // Fallback order is the argument, then the global shift start, then the
                    // current time. For example, with a null argument and a null global value, the
                    // report gets DateTime.Now.
                    balance.ShiftStart = shiftStart ?? _globalState.ShiftStart ?? DateTime.Now;
                    _logService.Debug(this, $"Balance ShiftStart is not set, using current POS time {balance.ShiftStart}", nameof(StoreBalanceReport));
                }

                // set shift id 
                // !!!
                // it can happen that there are some POS tickets created that are marked
                // with previous shift id so that balance is not counted for these tickets
                // !!!
                if (balance.ShiftId == 0)
                {
                    // A zero id from the server is replaced by the argument, or by the global
                    // shift id if no argument was given.
                    balance.ShiftId = shiftId ?? _globalState.ShiftId;
                    _logService.Debug(this, $"Balance ShiftId is not set, using {balance.ShiftId}", nameof(StoreBalanceReport));
                }


                if (posTicket == null) return false;

                var success = await _posTicketStorage.StorePosTicket(posTicket);

                // do logout of last user
                if (success && type == TicketTypeEnum.BalanceSignOff && _globalState.CashcountMode == CashcountModeEnum.BalanceTotal)
                {
                    // The current user is logged out only after the ticket is stored. Clearing
                    // ShiftStart means the next report with no server start falls back to the
                    // argument or the current time.
                    _globalState.ShiftStart = null;
                    await LogoutUser(user);
                    _messageService.PublishAll(AppEvent.ResetHome);
                }

                if (!success)
                {
                    await _dialogService.MessageTranslated("OperationFailed");
                }

                return success;
            }
            catch (Exception ex)
            {
                // user may be null here, because a null user throws at user.Id above and lands in
                // this block.
                _logService.Exception(this, ex, false, nameof(StoreBalanceReport), $"Type {type}, user {user?.Id}, shift {shiftId}");
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block, so the
                // busy indicator never stays on.
                _busyService.Stop();
            }
        }

        private async Task<bool> LogoutOtherUsers(Data.User currentUser)
        {
            // The loop stops at the first user whose logout fails, so any later users stay logged
            // in.
            var otherUsers = _globalState.LoggedUsers.Where(u => u.Id != currentUser.Id).ToList();
            foreach (var user in otherUsers)
            {
                if (!await LogoutUser(user)) return false;
            }
            return true;
        }


        /// <summary>
        /// Repeats the count until it is accepted and returns false only when the count page
        /// returns null. The Validate methods return true when the difference exceeds the allowed
        /// limit, so differenceOk being true here means the count is out of range. Mode None
        /// accepts the count at once.
        /// </summary>
        private async Task<bool> AskCashcount(PosTicketBalanceReport report, long userNumber)
        {
            while (true)
            {
                var balanceSummary = await _modalPageService.GetCashcountEnter();
                if (balanceSummary == null) return false;

                var cashcountTotal = GetCashcountTotal(report, balanceSummary);

                var expectedAmount = cashcountTotal.TotalExpectedAmount;
                var enteredAmount = cashcountTotal.TotalCountedAmount;

                // These report fields are overwritten on every pass, so the values from the last
                // accepted count are the ones stored.
                report.PrimarySpecification = cashcountTotal.PrimarySpecification.ToList();
                report.EndingAmounts = cashcountTotal.CashTotals.ToList();

                report.EnteredCash = cashcountTotal.TotalCountedAmount;
                report.ExpectedCash = cashcountTotal.TotalExpectedAmount;

                // A mismatch with the server's cash balance is only logged; the computed expected
                // amount is still used for validation.
                if (cashcountTotal.TotalExpectedAmount != report.CashBalance)
                {
                    _logService.Warning(this,
                        $"TotalExpectedAmount {cashcountTotal.TotalExpectedAmount} does not match CashBalance {report.CashBalance}", nameof(AskCashcount));
                }


                var differenceOk = true;
                switch (_globalState.EnforceEnterAmount)
                {
                    case EnforceEnterAmountEnum.AbsoluteDifference:
                        differenceOk = ValidateAbsoluteDifference(enteredAmount, expectedAmount);
                        break;
                    case EnforceEnterAmountEnum.PercentageDifference:
                        differenceOk = ValidatePercentageDifference(enteredAmount, expectedAmount);
                        break;
                    case EnforceEnterAmountEnum.None:
                    default:
                        differenceOk = false;
                        break;
                }

                if (!differenceOk) break;

                _logService.Warning(this,
                    $"High difference for user {userNumber}, entered: {enteredAmount}, expected: {expectedAmount}", nameof(AskCashcount));

                // Confirming keeps the out-of-range count. Otherwise the loop opens the count page
                // again.
                if (await _dialogService.Confirm(
                    _localizer.Translate("CashcountHighDiff"),
                    _localizer.Translate("Cashcount"),
                    _localizer.Translate("Continue"),
                    _localizer.Translate("Recount")))
                {
                    break;
                }
            }
            return true;
        }

        private bool ValidateAbsoluteDifference(decimal entered, decimal expected)
        {
            // Example: expected 100, entered 95.50 and allowed 5 give |4.50|, which is not above
            // 5, so the count is accepted.
            return Math.Abs(expected - entered) > _globalState.AllowedDifference;
        }

        private bool ValidatePercentageDifference(decimal entered, decimal expected)
        {

            // A zero expected amount cannot be divided by.
            if (expected == 0)
            {
                if (_globalState.AllowedDifference == 0) return expected != entered;
                else return Math.Abs(entered) >= 10; // max. difference is 10 EUR
            }
            // Example: expected 200, entered 190 and allowed 3 give 100 * 10 / 200 = 5, which is
            // above 3, so the count is flagged.
            return 100 * Math.Abs(entered - expected) / expected > _globalState.AllowedDifference;
        }

        /// <summary>
        /// Builds one row per currency. AmountPos holds the expected POS amount, summed from
        /// starting amounts, cash payments and deposits. Amount holds the counted amount from the
        /// entered summary. Entries with no iso code use Amount in place of CurrencyAmount.
        /// </summary>
        private CashcountTotal GetCashcountTotal(PosTicketBalanceReport report, BalanceSummary balanceSummary)
        {
            var cashcountTotal = new CashcountTotal();

            cashcountTotal.PrimarySpecification.AddRange(balanceSummary.PrimarySpecification);

            // closure method
            Func<string, string, CashcountTotal, CurrencyCashcount> getCurrencyTotal = (isoCode, description, total) =>
            {
                // Rows are keyed by IsoCode and created on first use, so repeated entries for one
                // currency add into a single row.
                var currency = total.CashTotals.FirstOrDefault(t => t.IsoCode == isoCode);
                if (currency == null)
                {
                    currency = new CurrencyCashcount { IsoCode = isoCode, Description = description };
                    total.CashTotals.Add(currency);
                }
                return currency;
            };

            // closure method
            Action<string, string, decimal, CashcountTotal> applyCashOperation = (isoCode, description, currencyAmount, total) =>
            {
                var currency = getCurrencyTotal(isoCode, description, total);
                currency.CurrencyAmountPos += currencyAmount;
            };


            // Example: a starting amount of 100 USD, cash payments of 50 USD and a deposit of 20
            // USD give that row a CurrencyAmountPos of 170.
            report.StartingAmounts.ForEach(sm =>
            {
                applyCashOperation(sm.IsoCode, sm.Description, !string.IsNullOrEmpty(sm.IsoCode) ? sm.CurrencyAmount : sm.Amount, cashcountTotal);
            });

            report.CashPayments.ForEach(cp =>
            {
                applyCashOperation(cp.IsoCode, cp.Description, !string.IsNullOrEmpty(cp.IsoCode) ? cp.CurrencyAmount : cp.Amount, cashcountTotal);
            });

            report.Deposits.ForEach(d =>
            {
                applyCashOperation(d.IsoCode, d.Description, !string.IsNullOrEmpty(d.IsoCode) ? d.CurrencyAmount : d.Amount, cashcountTotal);
            });

            balanceSummary.CashTotals.ForEach(ct =>
            {
                var currency = getCurrencyTotal(ct.IsoCode, ct.Description, cashcountTotal);
                // The counted amount is assigned, not added. A currency that is only counted gets
                // a row with zero expected.
                currency.CurrencyAmount = ct.CurrencyAmount;
            });

            // calculate default currency
            cashcountTotal.CashTotals.ForEach(ct =>
            {
                // Converts each row to the default currency and rounds to 2 decimals. For example,
                // 100 at rate 0.92 gives 92.00. A row with no matching currency keeps its amounts
                // unchanged.
                var currency = _currencyRepository.GetAll().FirstOrDefault(c => c.IsoCode == ct.IsoCode);
                if (currency != null)
                {
                    ct.AmountPos = Math.Round(ct.CurrencyAmountPos * currency.ExchangeRate, 2);
                    ct.Amount = Math.Round(ct.CurrencyAmount * currency.ExchangeRate, 2);
                }
                else
                {
                    ct.AmountPos = ct.CurrencyAmountPos;
                    ct.Amount = ct.CurrencyAmount;
                }
            });


            return cashcountTotal;
        }

        private async Task<bool> LogoutUser(Data.User user)
        {
            // On failure the user is shown a message that includes the user's name.
            if (!await _userService.LogoutUser(user))
            {
                await _dialogService.Message(string.Format(_localizer.Translate("SignoutFailed"), user.Name));
                return false;
            }
            return true;
        }

        private async Task<bool> CheckUnprocessedPosTickets() // balance report should be the last created tickets
        {
            // Checks up to 5 times, 200 ms apart. The delay also follows the fifth failed check,
            // so the wait is at most about one second.
            int retryCount = 0;
            bool unprocessedPosTickets = true;

            while (retryCount < 5)
            {
                unprocessedPosTickets = _posTicketProcessService.AnyNotUploaded();
                if (!unprocessedPosTickets) break;
                retryCount++;
                await Task.Delay(200);
            }

            if (unprocessedPosTickets)
            {
                _logService.Warning(this, "There are unprocessed posTickets so balance report cannot be created", nameof(CheckUnprocessedPosTickets));
                await _dialogService.Message(_localizer.Translate("BalanceUnprocessed"));
                // true means the report is blocked, not that the check passed.
                return true;
            }
            return false;
        }
    }
}
