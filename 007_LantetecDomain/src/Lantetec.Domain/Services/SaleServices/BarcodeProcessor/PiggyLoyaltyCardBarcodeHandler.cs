/*
 * Barcode handler that tries to read a scanned code as a loyalty card before passing it down the
 * handler chain. When an API token and URL are set, it resolves the barcode to a contact
 * identifier and then fetches the full contact by its Uuid. It attaches a loyalty card built from
 * that contact to the sale. Any unconfigured, failed or unmatched lookup returns false inside
 * LogAsync, and the barcode then goes to the base handler.
 */
using Alvono.Base.Base.PosTicket;
using Alvono.SaleModel;
using Alvono.Forms.Interfaces;
using System.Threading.Tasks;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.Piggy;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class PiggyLoyaltyCardBarcodeHandler : BarcodeProcessorHandler
    {
		private readonly IGlobalState _globalState;
		private readonly PiggyApiService _piggyService;

		public PiggyLoyaltyCardBarcodeHandler(ILogService logService, IGlobalState globalState, PiggyApiService piggyService) : base(logService)
		{
			_globalState = globalState;
			_piggyService = piggyService;
		}

        public async override Task<bool> Handle(string barcode, Sale sale)
        {
            var result = await LogAsync(async () =>
            {
                // Without a token or URL no API call is made, and the barcode goes straight to the
                // base handler.
                if (string.IsNullOrEmpty(_globalState.PiggyToken) || string.IsNullOrEmpty(_globalState.PiggyUrl))
                {
                    return false;
                }               
                var contactIdentifier = await _piggyService.GetContactIdentifierAsync(barcode);
                if (contactIdentifier.IsSuccess)
                {
                    // This is a second lookup: the identifier only carries the contact Uuid, while
                    // the e-mail and balance come from the full contact.
                    var response = await _piggyService.GetContactAsync(contactIdentifier.Result.Contact.Uuid);
                    if (response.IsSuccess)
                    {
                        // CardStatus 1 and the receipt text are set here; a missing CreditBalance
                        // shows "Credits: 0", and a balance of 120 shows "Credits: 120".
                        var card = new PosTicketLoyaltyCard(string.Empty, "Piggy: " + response.Result.Data.CurrentValues.Email)
                        {
                            EmailAddress = response.Result.Data.CurrentValues.Email,
                            Barcode = barcode,
                            CardStatus = 1,
                            ReceiptText1 = $"Credits: {response.Result.Data.CreditBalance?.Balance ?? 0}"
                        };
                        sale.PosLoyaltyCard = card;
                        sale.RefreshHeader();
                        return true;
                    }
                }
                return false;

            });
            // A false result covers every case where the card was not recognised, so the barcode
            // is retried by the next handler in the chain.
            if (!result)
            {
                result = await base.Handle(barcode, sale);
            }
            return result;
        }
    }
}
