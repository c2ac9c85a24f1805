/*
 * Passes Slovak fiscal (eKasa) data to the fiscal layer and reports each outcome to the user in a
 * dialog. SetAuthorizationDataAction fetches the identity certificate, authorization certificate
 * and password from the sync web API, then passes them to the eKasa authorization action handler.
 * UpdateFailedReceipt sends a receipt update through the fiscal wrapper service. Both methods log
 * the result before showing a success or failure message.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Models;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Services.SaleServices
{
    public class EkasaService
    {

        private readonly ISlovakFiscalWrapperService _modernPosEkasaWrapperService;
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly IActionHandlerManager _actionHandlerManager;
        private readonly ISyncWebApi _syncWebApi;
        public EkasaService(IActionHandlerManager actionHandlerManager, ISyncWebApi syncWebApi, IDialogService dialogService, ILogService logService, ISlovakFiscalWrapperService modernPosEkasaWrapperService)
        {
            _actionHandlerManager = actionHandlerManager;
            _syncWebApi = syncWebApi;
            _dialogService = dialogService;
            _logService = logService;
            _modernPosEkasaWrapperService = modernPosEkasaWrapperService;
        }

        public async Task SetAuthorizationDataAction()
        {
            var identityContent = await _syncWebApi.GetIdentityCertificate().ConfigureAwait(false);
            var authContent = await _syncWebApi.GetAuthorizationCertificate().ConfigureAwait(false);
            // The password comes from the API as Base64 and is decoded into bytes, then read as
            // ASCII text.
            var base64EncodedBytes = System.Convert.FromBase64String(await _syncWebApi.GetAuthorizationPassword().ConfigureAwait(false));
            var passwordContent = Encoding.ASCII.GetString(base64EncodedBytes);
            // The handler receives the three values in this order: identity certificate,
            // authorization certificate, password.
            var parameters = new System.Collections.Generic.List<string>
            {
                identityContent,
                authContent,
                passwordContent
            };
            var result = await _actionHandlerManager.Handle(ActionHandlerEnum.EkasaAuthorizationData, parameters);
            _logService.Information<EkasaService>("Result: " + result.Result.ToString(), "SetAuthorizationDataAction");
            // Only the Success aggregated result counts as success; every other result type shows
            // the failure message.
            if (result.Result == Alvono.Forms.ActionHandlers.ActionHandleAggregatedResult.ResultType.Success)
            {
                await _dialogService.Message("Authorization data successfully uploaded!");
            }
            else
            {
                await _dialogService.Message("Failed to upload authorization data!");
            }
        }

        public async Task UpdateFailedReceipt(SlovakFiscalUpdateReceipt receiptToUpdate)
        {
            var response = await _modernPosEkasaWrapperService.UpdateFailedReceipt(receiptToUpdate).ConfigureAwait(false);
            // A null response is logged as false and is handled as a failure below.
            _logService.Information<EkasaService>($"Result: {response?.Success ?? false}", "UpdateFailedReceipt");
            
            if (response?.Success == true)
            {
                await _dialogService.Message("Receipt was successfully udated!");
            }
            else
            {
                await _dialogService.Message("Failed to update receipt!");
            }
        }
    }
}
