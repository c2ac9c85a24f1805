/*
 * Registers a finished sale, return or reprinted receipt with the Srv4Pos fiscal service and
 * attaches the returned fiscal data to the ticket. Handle filters out unfinished tickets and
 * unsupported ticket types. For a reprint it reads device, total, tax and refund data from the
 * original ticket instead of the copy. It builds a JSON payload with up to four VAT slots and
 * picks the copy, sale or return registration call. On success it replaces any
 * PosTicketFiscalization on the ticket with a new one that holds the control code, fiscal
 * properties and print labels. The service must already be initialised, which the register handler
 * does before adding this handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.ActionHandlers;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.ActionHandlers
{
    public class Srv4PosFiscalizationActionHandler : IActionHandler
    {
        private readonly Srv4PosFiscalService _srv4PosFiscalService;
        private readonly IGlobalState _globalState;
        private readonly Alvono.Forms.Localization.ILocalizer _localizer;
        private readonly Alvono.Forms.Interfaces.ILogService _logService;

        public Srv4PosFiscalizationActionHandler(Srv4PosFiscalService srv4PosFiscalService, IGlobalState globalState, Alvono.Forms.Localization.ILocalizer localizer, Alvono.Forms.Interfaces.ILogService logService)
        {
            _srv4PosFiscalService = srv4PosFiscalService;
            _globalState = globalState;
            _localizer = localizer;
            _logService = logService;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.Fiscalization;

        public ActionHandlerPriority Priority => ActionHandlerPriority.Medium;

        public async Task<ActionHandleResult> Handle(object data)
        {
            Alvono.Base.PosTicket.Base.PosTicket posTicket = data as Alvono.Base.PosTicket.Base.PosTicket;

            // An unfinished ticket returns success without a request, so nothing is registered
            // until the ticket is complete.
            if (!posTicket.IsFinished)
            {
                return ActionHandleResult.Success();
            }

            // Only Sale, CDCreditCardIndependentReturn and VoucherReturn tickets are reported. All
            // other types succeed without contacting the service.
            if (posTicket.TicketTypeEnum != TicketTypeEnum.Sale && posTicket.TicketTypeEnum != TicketTypeEnum.CDCreditCardIndependentReturn && posTicket.TicketTypeEnum != TicketTypeEnum.VoucherReturn)
            {
                return ActionHandleResult.Success();
            }

            // A PosTicketPrintCopy object marks the ticket as a reprint, and its OriginalPosTicket
            // supplies the data to report.
            var reprint = posTicket.GetObjectsOfType<PosTicketPrintCopy>().FirstOrDefault();
            bool isCopy = reprint != null;

            PosTicketDeviceInfo deviceInfo = null;
            PosTicketTotal totalInfo = null;
            List<PosTicketTaxInfo> taxInfos = null;
            PosTicketRefundInfo refundInfo = null;
            Alvono.Base.PosTicket.Base.PosTicket relatedPosTicket = null;

            // For a copy, the date, ticket number, location, device, totals, taxes and refund info
            // all come from the original ticket, so the copy record repeats the original's
            // figures.
            if (isCopy)
            {
                relatedPosTicket = reprint.OriginalPosTicket;
                deviceInfo = reprint.OriginalPosTicket.GetObjectsOfType<PosTicketDeviceInfo>().FirstOrDefault();
                totalInfo = reprint.OriginalPosTicket.GetObjectsOfType<PosTicketTotal>().FirstOrDefault();
                taxInfos = reprint.OriginalPosTicket.GetObjectsOfType<PosTicketTaxInfo>().ToList();
                refundInfo = reprint.OriginalPosTicket.GetObjectsOfType<PosTicketRefundInfo>().FirstOrDefault();
            }
            else
            {
                relatedPosTicket = posTicket;
                deviceInfo = posTicket.GetObjectsOfType<PosTicketDeviceInfo>().FirstOrDefault();
                totalInfo = posTicket.GetObjectsOfType<PosTicketTotal>().FirstOrDefault();
                taxInfos = posTicket.GetObjectsOfType<PosTicketTaxInfo>().ToList();
                refundInfo = posTicket.GetObjectsOfType<PosTicketRefundInfo>().FirstOrDefault();
            }

            //Setup fiscalizationdata

            Srv4PosResponse fiscalRegistrerResponse = null;

            // The presence of refund info decides the direction of the amount. Without it, a
            // TotalAmount of 50 gives salesAmount 50 and returnAmount 0. With it, the same total
            // gives salesAmount 0 and returnAmount -50, while a total of -50 gives returnAmount
            // 50.
            var fiscalData = new Srv4PosJsonData
            {
                date = relatedPosTicket.TransactionDate.ToUniversalTime(),
                salesAmount = refundInfo == null ? totalInfo.TotalAmount : Decimal.Zero,
                returnAmount = refundInfo == null ? Decimal.Zero : totalInfo.TotalAmount * Decimal.MinusOne,
                ticketNumber = relatedPosTicket.TicketNumber
            };

            // i is the 1-based VAT slot that the current tax entry fills.
            int i = 1;

            // Only the first four tax entries are sent, because the switch has no case past 4 and
            // later entries fall through unused. When there are fewer than four entries, the
            // remaining slots are left unassigned.
            foreach (var tax in taxInfos)
            {
                switch (i)
                {
                    case 1:
                        // Absolute values are taken, so a tax entry with rate -25 and amount -10
                        // is sent as 25 and 10, whatever the sign of the ticket.
                        fiscalData.vatRate1 = Math.Abs(tax.TaxRate);
                        fiscalData.vatAmount1 = Math.Abs(tax.TaxAmount);
                        break;
                    case 2:
                        fiscalData.vatRate2 = Math.Abs(tax.TaxRate);
                        fiscalData.vatAmount2 = Math.Abs(tax.TaxAmount);
                        break;
                    case 3:
                        fiscalData.vatRate3 = Math.Abs(tax.TaxRate);
                        fiscalData.vatAmount3 = Math.Abs(tax.TaxAmount);
                        break;
                    case 4:
                        fiscalData.vatRate4 = Math.Abs(tax.TaxRate);
                        fiscalData.vatAmount4 = Math.Abs(tax.TaxAmount);
                        break;
                }

                i++;
            }

            // The payload is serialised with Newtonsoft's defaults, so the JSON property names are
            // the lowercase field names as declared on Srv4PosJsonData.
            string json = JsonConvert.SerializeObject(fiscalData);

            //Do srv4 request
            if (isCopy)
            {
                fiscalRegistrerResponse = await _srv4PosFiscalService.RegisterSalesCopyRecord(
                relatedPosTicket.CompanyId,
                (int)deviceInfo.DeviceNumber,
                (int)relatedPosTicket.LocationNumber,
                json);
            }
            else if (refundInfo == null)
            {
                fiscalRegistrerResponse = await _srv4PosFiscalService.RegisterSalesRecord(
                relatedPosTicket.CompanyId,
                (int)deviceInfo.DeviceNumber,
                (int)relatedPosTicket.LocationNumber,
                json);
            }
            else
            {
                fiscalRegistrerResponse = await _srv4PosFiscalService.RegisterReturnRecord(
                relatedPosTicket.CompanyId,
                (int)deviceInfo.DeviceNumber,
                (int)relatedPosTicket.LocationNumber,
                json);
            }

            // A failed response leaves the ticket unchanged and returns a failed result.
            if (fiscalRegistrerResponse.Success)
            {
                // CountryIsoCode comes from global state, while CashRegisterId and FiscalAddress
                // come from the values the service stored during Init.
                var fiscalProps = new Dictionary<string, string>
                {
                    {"ControlUnit", fiscalRegistrerResponse.ControlUnitSerialNumber},
                    {"OrganizationNumber", fiscalRegistrerResponse.OrganizationNumber },
                    {"FiscalJournalId", fiscalRegistrerResponse.FiscalJournalId.ToString()},
                    {"CountryIsoCode", _globalState.CountryISOCode},
                    {"CashRegisterId", _srv4PosFiscalService.CashRegisterId},
                    {"FiscalAddress", _srv4PosFiscalService.FiscalAddress}
                };

                // Each entry pairs a key with a print label. The first four keys match keys in
                // fiscalProps.
                var printProps = new Dictionary<string, string>
                {
                    {"OrganizationNumber", "Org. nr."},
                    {"FiscalAddress", "" },
                    {"emptyline", "" },
                    {"CashRegisterId", "Cash register"},
                    {"ControlUnit", "Control unit"}
                };

                //post Fiscalisation error in log
                if (posTicket.Objects.Any(x => x is PosTicketFiscalization))
                {
                    // Any earlier fiscalization object is removed and the event is logged as an
                    // error, so after success the ticket holds exactly one PosTicketFiscalization.
                    posTicket.RemoveObjectsOfType<PosTicketFiscalization>();
                    _logService.Error<Srv4PosFiscalizationActionHandler>("PosTicketFiscalization object is already on sale.");
                }

                // The service's ControlCode becomes the ticket's FiscalizationId.
                posTicket.Objects.Add(new PosTicketFiscalization
                {
                    FiscalizationId = fiscalRegistrerResponse.ControlCode,
                    FiscalProperties = fiscalProps,
                    PrintProperties = printProps
                });

                return ActionHandleResult.Success();
            }
            else
            {
                return ActionHandleResult.Failed(_localizer.Translate("FiskalizationHandlerFailed"));
            }
        }

        /// <summary>
        /// Undo reports success without reversing anything already registered with the service.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data) => ActionHandleResult.Success().ToTask();
    }
}
