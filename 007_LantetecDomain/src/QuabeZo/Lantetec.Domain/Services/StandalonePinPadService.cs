/*
 * Stands in for a pin pad without a real terminal: each payment call returns an already finished
 * task holding a receipt with fixed lines and no error. StartPaymentProcess formats the requested
 * amount as currency in a culture built from the global state's country code and prints the
 * constant terminal id. Reprint returns the same receipt layout, but its amount and terminal id
 * are fixed text. Parsing a payment result is not supported.
 */
using System.Threading.Tasks;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Alvono.Base.PrintObjects;
using System.Collections.Generic;
using System.Globalization;

namespace Lantetec.Domain.Services
{
    public class StandalonePinPadService : IPinPadService
    {
        private readonly IGlobalState _globalState;


        public StandalonePinPadService(IGlobalState globalState)
        {
            _globalState = globalState;
        }

        /// <summary>
        /// Returns an empty string on every call.
        /// </summary>
        public string ResultAttributeName
        {
            get { return string.Empty; }
        }

        public int RequestResultCode { get; set; }

        public string PinPadServiceName { get; set; }

        private const int TerminalId = 23501468;

        /// <summary>
        /// Throws on every call, so terminal responses must not be routed here.
        /// </summary>
        public void ProcessPaymentResult(string response)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The receipt does not show any earlier payment or the TerminalId constant.
        /// </summary>
        public Task<EftPaymentResult> Reprint()
        {
            return Task.FromResult(new EftPaymentResult
            {
                EftReceiptLinesToPrint = new List<PrintLineBase>
                {
                    new PrintLineText { Center = new PrintObject { Text = "Standalone PINPAD" } },
                    new PrintLineEmpty(),
                    new PrintLineText { Left = new PrintObject { Text = "Amount:" },  Right =  new PrintObject { Text = "999.87" } },
                    new PrintLineText { Left = new PrintObject { Text = "TerminalId:" },  Right =  new PrintObject { Text = "123456789" } },
                    new PrintLineEmpty(),
                    new PrintLineText { Center = new PrintObject { Text = "Thank you for using our services" } }
                    },
                HasError = false
            });
        }

        public Task<EftPaymentResult> StartPaymentProcess(EftPaymentRequest request)
        {
            // An unknown culture name throws CultureNotFoundException here, before any result is
            // built.
            var cultureInfo = new CultureInfo(_globalState.CountryISOCode);

            return Task.FromResult(new EftPaymentResult
            {
                EftReceiptLinesToPrint = new List<PrintLineBase>
                {
                    new PrintLineText { Center = new PrintObject { Text = "Standalone PINPAD" } },
                    new PrintLineEmpty(),
                    new PrintLineText { Left = new PrintObject { Text = "Amount:" },  Right =  new PrintObject { Text = request.Amount.ToString("c", cultureInfo) } },
                    new PrintLineText { Left = new PrintObject { Text = "TerminalId:" },  Right =  new PrintObject { Text = TerminalId.ToString()} },
                    new PrintLineEmpty(),
                    new PrintLineText { Center = new PrintObject { Text = "Thank you for using our services" } }
                    },
                HasError = false
            });
        }
    }
}
