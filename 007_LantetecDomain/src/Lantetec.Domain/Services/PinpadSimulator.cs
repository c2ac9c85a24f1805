// Stand-in for the card terminal (a device) behind SimulatorPinPadService: it answers each request from what it carries.
// Rule: an amount whose cents are 99 is declined; any other amount is approved with a receipt for the amount and reference.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services
{
    public class PinpadSimulator : IPinpadSimulator
    {
        public Task<EftPaymentResult> PayAsync(EftPaymentRequest request)
        {
            var amount = request.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            var declined = decimal.Remainder(decimal.Abs(request.Amount) * 100, 100) == 99;
            var lines = new List<PrintLineBase>
            {
                new PrintLineText { Center = new PrintObject { Text = "SIMULATOR" } },
                new PrintLineText { Left = new PrintObject { Text = $"{request.CurrencyISOCode} {amount}" } },
                new PrintLineText { Left = new PrintObject { Text = $"Ref {request.TransactionId}" } },
                new PrintLineText { Center = new PrintObject { Text = declined ? "DECLINED" : "APPROVED" } },
            };
            return Task.FromResult(new EftPaymentResult
            {
                HasError = declined,
                ErrorMessage = declined ? "Declined by the card issuer" : null,
                ResultCode = declined ? 5 : 0,
                ResultString = declined ? "DECLINED" : "APPROVED",
                CardBrand = "Simulator",
                CardName = "Simulator",
                Pan = "************0000",
                TerminalID = request.Config,
                EftTransactionIdentifier = request.TransactionId,
                EftReceiptLinesToPrint = lines,
            });
        }
    }
}
