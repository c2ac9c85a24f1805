/*
 * Fiscalizes finished sale tickets. If the fiscal service is not yet initialized, it first reads
 * url, apiKey and apiSecret from the JSON fiscalization configuration in global state and
 * initializes it with the device guid and id. It then sends the ticket as a receipt. On success it
 * appends a fiscalization object that holds the returned transaction, timing and signature data,
 * plus labels for printing. On failure it flags the ticket and reports failure. Tickets of other
 * types, and unfinished ones, pass through as success, and Undo changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.ActionHandlers;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ActionHandlers
{
    public class FiskalyFiscalizationActionHandler : IActionHandler
    {
        private readonly IGlobalState _globalState;
        private readonly IFiskalyService _fiskalyService;

        public FiskalyFiscalizationActionHandler(IGlobalState globalState, IFiskalyService fiskalyService)
        {
            _globalState = globalState;
            _fiskalyService = fiskalyService;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.Fiscalization;

        public ActionHandlerPriority Priority => ActionHandlerPriority.High;

        public async Task<ActionHandleResult> Handle(object data)
        {
            // If data is not a PosTicket, the as cast yields null and the property access on the
            // next line throws.
            var posTicket = data as PosTicket;

            // Only finished Sale tickets go further. For example, a finished Closing ticket or an
            // unfinished Sale returns success here without being fiscalized.
            if (posTicket.TicketTypeEnum != TicketTypeEnum.Sale
                || !posTicket.IsFinished)
            {
                return ActionHandleResult.Success();
            }


            if (posTicket.TicketTypeEnum != TicketTypeEnum.Sale &&
                posTicket.TicketTypeEnum != TicketTypeEnum.Closing)
            {
                return ActionHandleResult.Success();
            }

            // Initialization is tried here, before each send, for as long as the service reports
            // itself uninitialized.
            if (!_fiskalyService.IsInitialized)
            {
                // The anonymous object only gives the property names and types that
                // deserialization should use; its values are not read.
                var anonimousJSON = new
                {
                    url = "",
                    apiKey = "",
                    apiSecret = ""
                };

                // A null configuration is replaced by an empty string, and the ?. operators below
                // pass null values to InitAsync if deserialization yields no object.
                var fiskalConfig =
                    JsonConvert.DeserializeAnonymousType(_globalState.FiscalizationConfiguration ?? "", anonimousJSON);




                if (!await _fiskalyService.InitAsync(_globalState.DeviceGuid, _globalState.DeviceId.ToString(),
                    fiskalConfig?.url, fiskalConfig?.apiKey, fiskalConfig?.apiSecret))
                {
                    // Failing to initialize returns before any receipt is sent, and
                    // FiscalizationFailed is left as it was.
                    return ActionHandleResult.Failed($"Failed to initialize fiscal service! Please retry or abort the transaction.");
                }
            }

            // result.Data is read only on the success branch below.
            var result = await _fiskalyService.SendReceiptAsync(posTicket);

            if (result.Success)
            {
                posTicket.FiscalizationFailed = false;
                // These keys and values, such as the transaction number, start and end times,
                // serial number and signature details, become the ticket's stored fiscal data.
                var fiscalProps = new Dictionary<string, string>();
                fiscalProps.Add("tseTransaktion", result.Data.Number.ToString());
                fiscalProps.Add("tseStart", result.Data.TimeStart.ToString());
                fiscalProps.Add("tseStop", result.Data.TimeEnd.ToString());
                fiscalProps.Add("tseSeriennummer", result.Data.TssSerialNumber);
                fiscalProps.Add("tseSignatur", result.Data.Signature.Value);
                fiscalProps.Add("tseSignaturCounter", result.Data.Signature.Counter.ToString());
                fiscalProps.Add("tseZeitformat", result.Data.Log.TimestampFormat);
                fiscalProps.Add("tseHashalgorithmus", result.Data.Signature.Algorithm);
                fiscalProps.Add("tsePublicKey", result.Data.Signature.PublicKey);
                fiscalProps.Add("clientId", result.Data.ClientSerialNumber);
                fiscalProps.Add("qrCodeData", result.Data.QrCodeData);

                // Print labels are keyed by the same names as fiscalProps. clientId and qrCodeData
                // have no label here.
                var printProps = new Dictionary<string, string>();
                printProps.Add("tseSignatur", "TSE-Signatur");
                printProps.Add("tseTransaktion", "TSE-Transaktionsnr.");
                printProps.Add("tseStart", "TSE-Start");
                printProps.Add("tseStop", "TSE-Finish");
                printProps.Add("tseSeriennummer", "TSE-Seriennummer");
                printProps.Add("tseSignaturCounter", "TSE-Signaturcount");
                printProps.Add("tseZeitformat", "TSE-Zeitformat");
                printProps.Add("tseHashalgorithmus", "TSE-Algorithmus");
                printProps.Add("tsePublicKey", "TSE-PublicKey");

                // The ticket is changed in place, and the fiscalization id is the same transaction
                // number stored under tseTransaktion.
                posTicket.Objects.Add(new PosTicketFiscalization
                {
                    FiscalizationId = result.Data.Number.ToString(),
                    FiscalProperties =  fiscalProps,
                    PrintProperties = printProps
                });

                return ActionHandleResult.Success();
            }

            // The failure is recorded on the ticket itself, as well as in the returned result.
            posTicket.FiscalizationFailed = true;
            return ActionHandleResult.Failed("Failed to fiscalize!");
        }

        /// <summary>
        /// Undo does not remove a fiscalization object that has already been appended.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }
    }
}
