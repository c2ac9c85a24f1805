/*
 * Converts an in-memory Sale into a PosTicket. Header fields are copied onto the ticket, and the
 * sale's content is appended to the ticket's Objects list as typed entries: the sale itself, form
 * data, customer, table, item lines, payments, totals, refund and merge links, and the tax
 * breakdown. ConvertSaleToPosTicket drives the conversion and calls the private helpers for
 * customers, components, discounts, detail lists and transaction links. The public line and
 * payment converters can also be used on their own. Item lines are converted once and reused for
 * the VAT total, the item entries and the tax breakdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.Enums;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;

namespace Alvono.SaleEngine.Services
{
    public static class SaleConverter
    {
        /// <summary>
        /// companyId comes from the caller rather than from the sale, and it is passed both to the
        /// ticket header and to every converted item line.
        /// </summary>
        public static PosTicket ConvertSaleToPosTicket(Sale sale, int companyId)
        {
            var posTicket = PosTicket.NewSale(sale.TicketNumber, sale.UserId, sale.UserName, sale.ShiftId, companyId, sale.LocationId, sale.DeviceId, sale.Created, sale.CreatedUTC, sale.Guid, sale.LocationNumber, sale.UserNumber);
            posTicket.TicketTypeEnum = sale.TicketTypeEnum;
            posTicket.ReservationId = sale.ReservationId;
            posTicket.Restored = sale.Restored;
            posTicket.PriceLineId = sale.PriceLineId;
            posTicket.Attributes = PosTicketAttributes.FromDictionary(sale.Attributes);
            posTicket.TransactionDate = sale.TransactionDate;
            posTicket.TransactionDateUtc = sale.TransactionDateUtc;
            posTicket.CustomerReference = sale.CustomerReference;
            posTicket.IsFinished = sale.IsFinished;
            posTicket.Remark = sale.Remark;
            posTicket.Reference = sale.Reference;

            // This runs after TicketTypeEnum is copied, so a stopped sale is recorded as
            // StoppedTransaction whatever ticket type it had.
            if (sale.Stopped)
            {
                posTicket.TicketTypeEnum = TicketTypeEnum.StoppedTransaction;
            }

            // The full Sale object is wrapped and added to Objects before the flattened entries
            // that follow.
            posTicket.Objects.Add(new PosTicketSale() {Sale = sale});

            if (sale.FormData.Any())
            {
                posTicket.Objects.AddRange(sale.FormData);
            }

            if (sale.Customer != null)
            {
                posTicket.Objects.Add(ConvertCustomerToPosTicketCustomerInfo(sale.Customer));
            }

            if (!String.IsNullOrEmpty(sale.CustomerEmailAddress))
            {
                posTicket.Objects.Add(new PosTicketSendAsMailInfo() {EmailAddress = sale.CustomerEmailAddress});
            }

            if (sale.OfflineTransactionData != null)
            {
                var offlineTransactionClientInfo = new PosTicketOfflineTransaction()
                {
                    Id = sale.OfflineTransactionData.Id,
                    Created = sale.OfflineTransactionData.Created
                };
                posTicket.Objects.Add(offlineTransactionClientInfo);
            }

            // A table entry is added only when a floor object is set; a missing floor id becomes
            // room 0, and TabInfo1 and TabInfo2 are used as the room and table names.
            if (sale.FloorObjectId.HasValue)
            {
                var floorObjectTicketEntry = new PosTicketTableInfo()
                {
                    RoomId = sale.FloorId ?? 0,
                    RoomName = sale.TabInfo1,
                    TableId = sale.FloorObjectId ?? 0,
                    TableName = sale.TabInfo2
                };
                posTicket.Objects.Add(floorObjectTicketEntry);
            }


            // Lines are converted once into a list, and the same objects feed the VAT total, the
            // ticket's item entries and the tax breakdown below, so all three work from identical
            // figures.
            var itemLines = sale.SaleLines.Select(line => ConvertSaleLineToPosTicketItemSale(line, companyId)).ToList();
            // Total VAT is summed over all item lines, including any line that the tax breakdown
            // later leaves out because it matches the order reference.
            var totalVatAmount = itemLines.Sum(s => s.VatAmount);
            itemLines.ForEach(posTicket.Objects.Add);

            // A sale with an invoice number gets an invoice payment for its full TotalAmount, in
            // addition to any payments added further down.
            if (!string.IsNullOrEmpty(sale.InvoiceNumber))
            {
                var invoicePayment = new PosTicketInvoicePayment()
                {
                    Amount = sale.TotalAmount,
                    InvoiceNumber = sale.InvoiceNumber
                };
                posTicket.Objects.Add(invoicePayment);
            }

            if (sale.PosTicketOrderInfo != null) posTicket.Objects.Add(sale.PosTicketOrderInfo);
            if (sale.PosTicketFlightInfo != null) posTicket.Objects.Add(sale.PosTicketFlightInfo);

            // Only TotalVatAmount is computed here; every other total is taken from the sale as it
            // stands.
            var total = new PosTicketTotal()
            {
                TotalAmount = sale.TotalAmount,
                TotalQty = sale.TotalQty,
                TotalDiscount = sale.TotalDiscount,
                TotalVatAmount = totalVatAmount,
                TotalSaleAmount = sale.TotalSaleAmount,
                TotalRefundAmount = sale.TotalRefundAmount,
                DiscountCount = sale.DiscountCount,
                ReturnAmount = sale.ReturnAmount,
                ReturnCount = sale.ReturnCount,
                UseVat = sale.UseVat
            };
            posTicket.Objects.Add(total);

            // Each payment is mapped to an object for its category; each promotion trigger keeps
            // its barcode and input, and its type is converted by value.
            sale.Payments.Select(ConvertPaymentToPosTicketObject).ForEach(posTicket.Objects.Add);
            sale.Triggers.Select(t => new PosTicketPromotionTrigger()
            {
                PromotionTriggerType = ConvertTriggerType(t.TriggerType),
                Value = t.Barcode,
                Input = t.Input
            }).ForEach(posTicket.Objects.Add);

            // Refund sales carry a refund-info entry that identifies the original transaction,
            // filled from the Refund record that StartRefund sets; sale.Refund must be non-null
            // whenever IsRefund is true.
            if (sale.IsRefund)
            {
                var refundInfo = new PosTicketRefundInfo()
                {
                    Offline = sale.Refund.Offline
                };
                CopyTransactionInfo(sale.Refund, refundInfo);
                posTicket.Objects.Add(refundInfo);
            }

            // Each merged transaction becomes its own merge-info entry, carrying the same identity
            // fields as the refund link.
            foreach (var mergedTransaction in sale.MergedTransactions)
            {
                var posTicketMergeInfo = new PosTicketMergeInfo();
                CopyTransactionInfo(mergedTransaction, posTicketMergeInfo);
                posTicket.Objects.Add(posTicketMergeInfo);
            }

            // Manual discounts go to the ticket's separate ManualDiscounts list, not to Objects.
            foreach (var saleManualDiscount in sale.ManualDiscounts.GetAll())
            {
                posTicket.ManualDiscounts.Add(ConvertSaleManualDiscount(saleManualDiscount));
            }

            // When order info exists, item lines whose Description equals its OrderReference are
            // left out of the tax breakdown; without order info every line counts.
            var calculateVatLines = (sale.PosTicketOrderInfo == null ? itemLines : itemLines.Where(s => s.Description != sale.PosTicketOrderInfo.OrderReference).ToList());

            // Without UseVat no tax entries are added at all, although TotalVatAmount above is
            // still filled in.
            if (sale.UseVat)
            {
                // One tax entry is added per row returned by FromSaleLines, and the exclusive
                // amount is the inclusive amount minus VAT, so an amount of 12.10 with 2.10 VAT
                // gives 10.00 exclusive.
                PosTicketBalanceReportVat.FromSaleLines(calculateVatLines).Select(r => new PosTicketTaxInfo
                {
                    TaxId = r.VatId,
                    TaxRate = r.VatPerc,
                    TaxAmount = r.VatAmount,
                    InclusiveAmount = r.Amount,
                    ExclusiveAmount = r.Amount - r.VatAmount
                }).ToList().ForEach(posTicket.Objects.Add);
            }

            return posTicket;
    }

        /// <summary>
        /// The cast works by underlying integer value, so both trigger enums must keep the same
        /// numeric value for each member.
        /// </summary>
        private static PosTicketPromotionTrigger.PromotionTriggerTypes ConvertTriggerType(TriggerTypes triggerType)
        {
            return (PosTicketPromotionTrigger.PromotionTriggerTypes)triggerType;
        }

        /// <summary>
        /// Copies a sale-model component field by field into the ticket's component type of the
        /// same name.
        /// </summary>
        private static SaleItemComponent ConvertComponent(SaleModel.SaleItemComponent component)
        {
            return new SaleItemComponent()
            {
                ItemComponentId = component.ItemComponentId,
                ComponentItemId = component.ComponentItemId,
                ComponentItemVariantId = component.ComponentItemVariantId,
                Qty = component.Qty,
                MasterItemVariantId = component.MasterItemVariantId,
                Unit = component.Unit,
                ComponentItemDescription = component.ComponentItemDescription,
                ComponentItemVariantDescription = component.ComponentItemVariantDescription,
                Ratio = component.Ratio,
                PackageTimeslotGroupId = component.PackageTimeslotGroupId
            };
        }

        /// <summary>
        /// SaleLineId is taken from the first detail of the first promotion list and is null when
        /// either list is empty, so only one line is recorded per discount; BenefitType is stored
        /// as its integer value.
        /// </summary>
        private static PosTicketManualDiscount ConvertSaleManualDiscount(SalePromotion manualDiscount)
        {
            return new PosTicketManualDiscount()
            {
                BenefitAmount = manualDiscount.BenefitAmount,
                BenefitType = (int)manualDiscount.BenefitType,
                Name = manualDiscount.Name,
                SaleLineId = manualDiscount.PromotionsLists.FirstOrDefault()?.PromotionDetails.FirstOrDefault()?.SaleLineId
            };
        }

        /// <summary>
        /// Copies the identity of a related transaction, either the refund origin or a merged sale,
        /// onto a ticket entry, so the refund and merge entries carry the same fields.
        /// </summary>
        private static void CopyTransactionInfo(TransactionInfo @from, PosTicketTransactionInfo to)
        {
            to.DeviceId = from.DeviceId;
            to.Guid = from.Guid;
            to.LocationId = from.LocationId;
            to.TicketNumber = from.TicketNumber;
            to.TransactionDate = from.TransacionDate;
            to.TransactionDateUtc = from.TransacionDateUtc;
            to.UserId = from.UserId;
            to.LocationNumber = from.LocationNumber;
            to.DeviceNumber = from.DeviceNumber;
        }

        /// <summary>
        /// Makes a flat copy of the customer fields, with AllowPaymentOnAccount stored as
        /// AllowedPayByInvoice.
        /// </summary>
        private static PosTicketCustomerInfo ConvertCustomerToPosTicketCustomerInfo(Customer customer)
        {
            return new PosTicketCustomerInfo()
            {
                CustomerId = customer.Id,
                Number = customer.Number,
                Name = customer.Name,
                BusinessId = customer.BusinessId,
                TaxId = customer.TaxId,
                VatRegistrationNumber = customer.VatRegistrationNumber,
                Website = customer.Website,
                Email = customer.Email,
                Phone = customer.Phone,
                SendAsEmail = customer.SendAsEmail,
                PriceLineId = customer.PriceLineId,
                ZipCode = customer.ZipCode,
                Streetname = customer.Streetname,
                Remark = customer.Remark,
                HouseNumber = customer.HouseNumber,
                Country = customer.Country,
                City = customer.City,
                AllowedPayByInvoice = customer.AllowPaymentOnAccount,
                ContactPerson = customer.ContactPerson
            };
        }

        /// <summary>
        /// This is public so that a single line can be converted outside a full sale; the VAT
        /// amount is computed through TaxCalculationService rather than read from the line.
        /// </summary>
        public static PosTicketItemSale ConvertSaleLineToPosTicketItemSale(SaleLine saleLine, int companyId)
        {
            // ItemSaleId and RelatedItemSaleId both come from SaleLineIndex, so a linked line
            // refers to its partner by index, or holds null when there is no related line; the
            // collections are copied into new lists.
            return new PosTicketItemSale()
            {
                Barcode = saleLine.Barcode,
                ItemId = saleLine.ItemId,
                ItemNumber = saleLine.ItemNumber,
                CompanyId = companyId,
                Price = saleLine.Price,
                Description = saleLine.ProductTitle,
                ItemDescription = saleLine.ItemDescription,
                Qty = saleLine.Qty,
                ItemGroupId = saleLine.ItemGroupId,
                ItemSubGroupId = saleLine.ItemSubGroupId,
                ProductBrandId = saleLine.ItemBrandId,
                VatId = saleLine.VatId,
                VatGroupNumber = saleLine.VatGroupNumber,
                VatPerc = saleLine.VatPerc,
                VatAmount = TaxCalculationService.GetVatAmount(saleLine),
                VariantId = saleLine.ItemVariantId,
                VariantCode = saleLine.VariantCode,
                UnitType = (PosTicketUnitType)saleLine.UnitType,
                HasDiscount = saleLine.HasDiscount,
                Discount = saleLine.Discount,
                Returned = saleLine.Returned,
                Refunded = saleLine.Refunded,
                ItemSaleId = saleLine.SaleLineIndex,
                RelatedItemSaleId = saleLine.RelatedSaleLine?.SaleLineIndex,
                SaleLineDetails = MapSaleLineDetails(saleLine.SaleLineDetails),
                Guid = saleLine.Guid,
                Created = saleLine.Created,
                CreatedUtc = saleLine.CreatedUtc,
                IsWeight = saleLine.AskWeight,
                AlowDiscount = saleLine.AllowDiscount,
                ItemType = saleLine.ItemType,
                VariantDescription = saleLine.VariantDescription,
                Remark = saleLine.Remark,
                Content = saleLine.Content,
                ContentType = saleLine.ContentType,
                Components = saleLine.SaleLineComponents.Select(ConvertComponent).ToList(),
                PosTicketAttributes = PosTicketAttributes.FromDictionary(saleLine.Attributes),
                FormData = saleLine.FormData.ToList(),
                FormDataPerUnit = saleLine.FormDataPerUnit.ToList(),
                Description2 = saleLine.Description2,
                SendToKitchenScreen = saleLine.SendToKitchenScreen,
                ItemGroupNumber = saleLine.ItemGroupNumber,
                ItemSubgroupNumber = saleLine.ItemSubgroupNumber,
                ItemBrandNumber = saleLine.ItemBrandNumber,
                AllowRefund = saleLine.AllowRefund,
                TicketDetails = saleLine.TicketDetails
            };
        }

        /// <summary>
        /// Builds one new detail per source detail, in the same order, carrying only the discounts
        /// with their amount, promotion type, benefit type and promotion id.
        /// </summary>
        private static List<SaleLineDetail> MapSaleLineDetails(List<SaleModel.SaleLineDetail> saleLineDetails)
        {
            var result = new List<SaleLineDetail>();
            saleLineDetails.ForEach(s =>
            {
                var saleLineDetail = new SaleLineDetail
                {
                    SaleLineDiscounts = s.SaleLineDiscounts.Select(
                        d => new SaleLineDiscount(d.UnitDiscount, d.PromotionType, d.BenefitType, d.PromotionId)).ToList()
                };

                result.Add(saleLineDetail);
            });

            return result;
        }

        /// <summary>
        /// The ticket payment type is chosen by the payment type's category, and every branch
        /// copies the amount, remark, currency amount and currency code.
        /// </summary>
        public static PosTicketObject ConvertPaymentToPosTicketObject(Payment payment)
        {
            switch (payment.PaymentType.PaymentTypeCategory)
            {
                case PaymentTypeCategory.Cash:
                    return new PosTicketCashPayment()
                    {
                        Amount = payment.Amount,
                        Remark = payment.Remark,
                        CurrencyAmount = payment.CurrencyAmount,
                        Currency = payment.PaymentType?.CurrencyISO
                    };
                case PaymentTypeCategory.Eft:
                    // EFT payments keep both the mapped and the full card name, the terminal print
                    // lines and the result data, and a null provider type becomes 0.
                    return new PosTicketEftPayment()
                    {
                        Amount = payment.Amount,
                        Successful = payment.IsSuccess,
                        Remark = payment.Remark,
                        CardName = payment.MappedCardName,
                        FullCardName = payment.CardName,
                        TicketPrintLines = payment.EftPrintLines,
                        SignatureRequired = payment.EftSignatureRequired,
                        CurrencyAmount = payment.CurrencyAmount,
                        Currency = payment.PaymentType?.CurrencyISO,
                        EftTransactionIdentifier = payment.EftTransactionIdentifier,
                        EftResultData = payment.PaymentResultData,
                        ProviderType = payment.ProviderType ?? 0,
                        TerminalId = payment.TerminalId
                    };
                case PaymentTypeCategory.Voucher:
                    return new PosTicketFoodTicketPayment()
                    {
                        Amount = payment.Amount,
                        Remark = payment.Remark,
                        CurrencyAmount = payment.CurrencyAmount,
                        Currency = payment.PaymentType?.CurrencyISO
                    };
                case PaymentTypeCategory.Loyalty:
                    // Loyalty payments must have BurnedPoints, CustomerId and SchemaId set,
                    // because Value on an empty nullable throws InvalidOperationException.
                    return new PosLoyaltyCardPayment()
                    {
                        Amount = payment.Amount,
                        BurnedPoints = payment.BurnedPoints.Value,
                        Barcode = payment.LoyaltyCardBarcode,
                        CustomerId = payment.CustomerId.Value,
                        SchemaId = payment.SchemaId.Value,
                        Remark = payment.Remark,
                        CurrencyAmount = payment.CurrencyAmount,
                        Currency = payment.PaymentType?.CurrencyISO
                    };
                // Any other category becomes a custom payment identified by the payment type's id,
                // which falls back to 0 when there is no payment type.
                default:
                    return new PosTicketCustomPayment() { Amount = payment.Amount, Id = payment.PaymentType?.Id ?? 0, Name = payment.PaymentType?.Name, DisplayName = payment.PaymentType?.DisplayName,
                        Remark = payment.Remark, CurrencyAmount = payment.CurrencyAmount, Currency = payment.PaymentType?.CurrencyISO };
            }
        }
    }
}
