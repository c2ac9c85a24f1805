/*
 * Merges a parent ticket with an optional follow-up ticket into one new ticket. The result starts
 * as a copy of the follow-up ticket, or of the parent when there is none, and its object list is
 * rebuilt. Customer and order info come from the parent, device info from the follow-up ticket if
 * given, and then copies of all parent sale lines are added. Each follow-up line flagged Refunded
 * lowers the parent line with the same ItemSaleId, while other lines are appended under new ids.
 * Every sale line then gets a FiscalIdentifier attribute.
 */
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.SaleModel;
using System;
using System.Linq;

namespace Alvono.SaleEngine.Services
{
    public static class CombinePosTicketsService
    {
        public static Alvono.Base.PosTicket.Base.PosTicket CombinePosTicketWithParent(Alvono.Base.PosTicket.Base.PosTicket parentVirtualTicket, Alvono.Base.PosTicket.Base.PosTicket refundTicket)
        {
            // Ticket-level values such as TicketNumber come from the follow-up ticket when it is
            // given; only the object list is rebuilt below.
            var virtualTicket = refundTicket != null ? refundTicket.Copy() : parentVirtualTicket.Copy();
            virtualTicket.Objects.Clear();
            var customer = parentVirtualTicket.GetObjectsOfType<PosTicketCustomerInfo>().FirstOrDefault();
            if (customer != null && !virtualTicket.GetObjectsOfType<PosTicketCustomerInfo>().Any())
            {
                virtualTicket.Objects.Add(customer.Copy());
            }

            var order = parentVirtualTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();
            if (order != null && !virtualTicket.GetObjectsOfType<PosTicketOrderInfo>().Any())
            {
                virtualTicket.Objects.Add(order.Copy());
            }

            // Customer and order always come from the parent, but the device comes from the
            // follow-up ticket whenever one is passed.
            var device = refundTicket == null ? parentVirtualTicket.GetFirstOfType<PosTicketDeviceInfo>() : refundTicket.GetFirstOfType<PosTicketDeviceInfo>();
            if (device != null && !virtualTicket.GetObjectsOfType<PosTicketDeviceInfo>().Any())
            {
                virtualTicket.Objects.Add(device.Copy());
            }

            // Because we want to append this ticket to parent, we need to copy all sales from parent
            virtualTicket.Objects.AddRange(parentVirtualTicket.GetObjectsOfType<PosTicketItemSale>().Select(s => s.Copy()));

            if (refundTicket != null)
            {
                foreach (var refundTicketSaleLine in refundTicket.GetObjectsOfType<PosTicketItemSale>())
                {
                    if (refundTicketSaleLine.Refunded)
                    {
                        // this is a refund, therefore we adjust the refunded sale line data
                        var refundedSaleLine = GetRefundedSaleLine(virtualTicket, refundTicketSaleLine);
                        // A refund line must match an existing line by ItemSaleId; otherwise the
                        // whole merge stops with an exception naming item, variant and barcode.
                        if (refundedSaleLine == null)
                        {
                            throw new Exception($"Saleline (ItemId={refundTicketSaleLine.ItemId}, VariantId={refundTicketSaleLine.VariantId}, Barcode={refundTicketSaleLine.Barcode}) on parent ticket with TicketNumber={virtualTicket.TicketNumber} not found.");
                        }
                        // remove saleline details and discounts
                        if (!refundTicketSaleLine.IsWeight)
                            refundedSaleLine.SaleLineDetails = refundedSaleLine.SaleLineDetails.Skip(Math.Abs((int)refundTicketSaleLine.Qty)).Take((int)refundedSaleLine.Qty - Math.Abs((int)refundTicketSaleLine.Qty)).ToList();
                        else
                            refundedSaleLine.SaleLineDetails = new System.Collections.Generic.List<SaleLineDetail>();

                        // Refund quantities are added, so a negative Qty lowers the line. Example:
                        // a parent Qty of 3 with three details and a refund Qty of -1 skip 1
                        // detail and take 3 - 1 = 2, keeping the last two, and Qty becomes 2.
                        // Weighed lines lose all details. Quantities are cast to int for the
                        // detail count, so fractions are dropped there.
                        refundedSaleLine.Qty += refundTicketSaleLine.Qty;

                        // set new discounts and vat
                        refundedSaleLine.Discount = refundedSaleLine.SaleLineDetails.Sum(s => s.SaleLineDiscounts.Sum(d => d.UnitDiscount));
                        // Discount is rebuilt from the kept details, so a weighed refund, whose
                        // details were cleared, ends with Discount 0 and HasDiscount false. VAT is
                        // then recomputed from the adjusted quantity and price through
                        // TaxCalculationService.
                        refundedSaleLine.HasDiscount = refundedSaleLine.Discount != default(decimal);

                        // NOTE: vat calculation from sale engine
                        refundedSaleLine.VatAmount = TaxCalculationService.GetVatAmount(new SaleLine(
                            refundedSaleLine.ItemId, 
                            refundedSaleLine.ItemGroupId, 
                            refundedSaleLine.ItemSubGroupId, 
                            refundedSaleLine.ProductBrandId,
                            refundedSaleLine.Qty,
                            refundedSaleLine.Price,
                            refundedSaleLine.ItemSaleId,
                            false,
                            null,
                            refundedSaleLine.VatPerc,
                            refundedSaleLine.VatId,
                            refundedSaleLine.IsWeight
                            ));
                    }
                    else
                    {
                        // this is NOT a refund, therefore we just append this saleline to list
                        var saleLine = refundTicketSaleLine.Copy();
                        saleLine.ItemSaleId = virtualTicket.GetObjectsOfType<PosTicketItemSale>().Max(s => s.ItemSaleId) + 1;
                        virtualTicket.Objects.Add(saleLine);
                    }
                }
            }

            // appending fiscalization identifier to every saleline, or the ticket number when parent is not fiscalized
            var fiscalizationObject = parentVirtualTicket
                .GetObjectsOfType<PosTicketSKFiscalization>().Select(s => s.Copy()).FirstOrDefault();
            // The identifier is the parent's fiscalization UID when set, its OKP when UID is
            // empty, and the merged ticket number when the parent has no fiscalization object.
            if (fiscalizationObject != null)
            {
                if (string.IsNullOrEmpty(fiscalizationObject.UID))
                {
                    // The exact type check skips objects of types derived from PosTicketItemSale.
                    virtualTicket.Objects.Where(x => x.GetType() == typeof(PosTicketItemSale))
                    .ForEach(x => ((PosTicketItemSale)x).PosTicketAttributes.Set("FiscalIdentifier", fiscalizationObject.OKP));
                }
                else
                {
                    virtualTicket.Objects.Where(x => x.GetType() == typeof(PosTicketItemSale))
                    .ForEach(x => ((PosTicketItemSale)x).PosTicketAttributes.Set("FiscalIdentifier", fiscalizationObject.UID));
                }
            }
            else
            {
                virtualTicket.Objects.Where(x => x.GetType() == typeof(PosTicketItemSale))
                    .ForEach(x => ((PosTicketItemSale)x).PosTicketAttributes.Set("FiscalIdentifier", virtualTicket.TicketNumber.ToString()));
            }

            return virtualTicket;
        }

        /// <summary>
        /// Returns the first sale line in the given ticket with the same ItemSaleId, or null if
        /// none; ItemId, variant and barcode are not compared.
        /// </summary>
        private static PosTicketItemSale GetRefundedSaleLine(Alvono.Base.PosTicket.Base.PosTicket parentPosTicket, PosTicketItemSale posTicketItemSale)
        {
            return parentPosTicket.GetObjectsOfType<PosTicketItemSale>().FirstOrDefault(s =>
                    s.ItemSaleId == posTicketItemSale.ItemSaleId);
        }
    }
}
