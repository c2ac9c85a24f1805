/*
 * Attaches offline transaction data from a form to a sale, refreshing the sale header and logging
 * the transaction's id and creation time. Null data leaves the sale untouched, and any exception
 * is logged and swallowed, so callers cannot tell a failure from a cancelled form.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;

namespace Lantetec.Domain.Services.SaleServices
{
    public class TransactionService
    {
        private readonly ILogService _logService;
        private readonly ILocalizer _localizer;
        private readonly FormService _formService;

        public TransactionService(ILogService logService, ILocalizer localizer, FormService formService)
        {
            _logService = logService;
            _localizer = localizer;
            _formService = formService;
        }

        public async Task OfflineTransaction(Sale sale)
        {
            try
            {
                var transactionData = await _formService.GetOfflineTransactionData();

                if (transactionData != null)
                {
                    sale.OfflineTransactionData = transactionData;
                    sale.RefreshHeader();
                    // The translated text is used as a format string filled with the data's Id and
                    // Created, in that order.
                    _logService.Information(this, $"{string.Format(_localizer.Translate("OfflineTransactionAt"), transactionData.Id, transactionData.Created)}");
                }
            }
            catch (Exception e)
            {
                _logService.Exception(e, method: "OfflineTransaction");
            }
        }
    }
}
