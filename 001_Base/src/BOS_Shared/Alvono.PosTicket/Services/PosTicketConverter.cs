/*
 * Rebuilds an in-memory Sale from a PosTicket's list of typed objects. If the ticket already
 * carries a PosTicketSale object, its Sale is returned as is. Otherwise a new Sale is built from
 * the ticket header, and each ticket object is dispatched on its ObjectType to a converter that
 * adds sale lines, payments, form data, refund, merge, customer, table, trigger, device or VAT
 * settings. After that pass, related lines are linked and the ticket's manual discounts are added,
 * so both steps see the complete SaleLines list. An exception from any object is rethrown, which
 * stops the whole conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.Enums;

namespace Alvono.SaleEngine.Services
{
    public static class PosTicketConverter
    {
        public static Sale ConvertPosTicketToSale(PosTicket posTicket)
        {
            // When the ticket already holds a PosTicketSale, its Sale is returned directly, and
            // none of the object dispatch, line linking or manual discount steps run.
            var ticketSale = posTicket.GetFirstOfType<PosTicketSale>();
            if (ticketSale != null)
                return ticketSale.Sale;

            // The header copy starts the sale unfinished and uses the ticket's transaction date
            // for both Created and TransactionDate, in local and UTC form.
            var sale = new Sale(
                posTicket.TicketNumber,
                posTicket.UserId,
                posTicket.UserName,
                posTicket.ShiftId,
                posTicket.LocationId,
                posTicket.DeviceId,
                posTicket.LocationNumber,
                posTicket.UserNumber,
                posTicket.Guid,
                true)
            {
                CustomerReference = posTicket.CustomerReference,
                IsFinished = false,
                Created = posTicket.TransactionDate,
                CreatedUTC = posTicket.TransactionDateUtc,
                Remark = posTicket.Remark,
                TicketTypeEnum = posTicket.TicketTypeEnum,
                ReservationId = posTicket.ReservationId,
                PriceLineId = posTicket.PriceLineId,
                Attributes = posTicket.Attributes.ToDictionary(),
                TransactionDate = posTicket.TransactionDate,
                TransactionDateUtc = posTicket.TransactionDateUtc
            };

            // Objects are handled in list order. For single-valued targets such as Refund,
            // Customer, table fields, DeviceNumber or UseVat, a later object of the same type
            // overwrites an earlier one, while lines, payments, form data, merges and triggers
            // accumulate.
            posTicket.Objects.ForEach(p =>
            {
                try
                {
                    // Each case casts with as, so it relies on ObjectType matching the object's
                    // actual class.
                    switch (p.ObjectType)
                    {
                        case TicketObjectTypes.SaleItem:
                            sale.SaleLines.Add(ConvertPosTicketObjectToSaleLine(p as PosTicketItemSale));
                            break;
                        // Cash and EFT objects both go through ConvertPosTicketPayment, which
                        // switches on ObjectType again to pick the payment category.
                        case TicketObjectTypes.CashPayment:
                            sale.Payments.Add(ConvertPosTicketPayment(p as PosTicketPayment));
                            break;
                        case TicketObjectTypes.EftPayment:
                            sale.Payments.Add(ConvertPosTicketPayment(p as PosTicketPayment));
                            break;
                        case TicketObjectTypes.FormData:
                            sale.FormData.Add(p as PosTicketFormData);
                            break;
                        case TicketObjectTypes.RefundInfo:
                            var refundInfo = p as PosTicketRefundInfo;
                            // The refund keeps only the Offline flag plus the transaction fields
                            // that CopyTransactionInfo copies from the refund info object.
                            sale.Refund = new Refund { Offline = refundInfo.Offline };
                            CopyTransactionInfo(refundInfo, sale.Refund);
                            break;
                        case TicketObjectTypes.MergeInfo:
                            var mergeTicket = p as PosTicketMergeInfo;
                            // Every merge info object becomes its own TransactionInfo, so a ticket
                            // built from three merged tickets yields three entries.
                            var transactionInfo = new TransactionInfo();
                            CopyTransactionInfo(mergeTicket, transactionInfo);
                            sale.MergedTransactions.Add(transactionInfo);
                            break;
                        case TicketObjectTypes.CustomerInfo:
                            sale.Customer = ConvertToCustomer(p as PosTicketCustomerInfo);
                            break;
                        case TicketObjectTypes.OfflineTransaction:
                            sale.OfflineTransactionData = ConvertToOfflineTransactionData(p as PosTicketOfflineTransaction);
                            break;
                        case TicketObjectTypes.TableInfo:
                            // The room maps to FloorId and TabInfo1, and the table maps to
                            // FloorObjectId and TabInfo2.
                            var table = p as PosTicketTableInfo;
                            sale.FloorId = table.RoomId;
                            sale.FloorObjectId = table.TableId;
                            sale.TabInfo1 = table.RoomName;
                            sale.TabInfo2 = table.TableName;
                            break;
                        case TicketObjectTypes.TicketingOrder:
                            var order = p as PosTicketOrderInfo;
                            sale.PosTicketOrderInfo = order;
                            break;
                        case TicketObjectTypes.FlightInfo:
                            var flight = p as PosTicketFlightInfo;
                            sale.PosTicketFlightInfo = flight;
                            break;
                        case TicketObjectTypes.PromotionTrigger:
                            var trigger = p as PosTicketPromotionTrigger;
                            // The trigger's Value is stored as the SaleTrigger Barcode, and its
                            // type goes through the numeric cast in ConvertTriggerType.
                            sale.Triggers.Add(new SaleTrigger {TriggerType = ConvertTriggerType(trigger.PromotionTriggerType), Barcode = trigger.Value, Input = trigger.Input});
                            break;
                        case TicketObjectTypes.DeviceInfo:
                            var device = p as PosTicketDeviceInfo;
                            // If the cast yields null, the null-conditional falls back to
                            // DeviceNumber 0.
                            sale.DeviceNumber = device?.DeviceNumber ?? 0;
                            break;
                        case TicketObjectTypes.TotalSalesLine:
                            var totalSalesLine = p as PosTicketTotal;
                            sale.UseVat = totalSalesLine.UseVat;
                            break;
                        // Other payment objects, such as food ticket, loyalty card and custom
                        // payments, land here. ConvertPosTicketPayment returns null for payment
                        // objects it cannot map, and the is Payment pattern rejects null, so those
                        // are skipped, as is every non-payment object.
                        default:
                            if (p is PosTicketPayment otherPayment && ConvertPosTicketPayment(otherPayment) is Payment convertedPayment)
                                sale.Payments.Add(convertedPayment);
                            break;
                    }
                }
                catch (Exception)
                {
                    //Nothing we can do at this stage
                    throw;
                }

            });

            // Linking must run after the dispatch loop, because a line's related line may appear
            // later in the objects list.
            SetupRelatedSales(sale, posTicket);

            // Manual discounts come last because line discounts refer to sale lines by their id.
            ConvertPosTicketManualDiscounts(sale, posTicket);

            return sale;
        }

        /// <summary>
        /// A plain numeric cast, so the two trigger enums must share underlying values; an
        /// unmatched value passes through as an undefined TriggerTypes value.
        /// </summary>
        private static TriggerTypes ConvertTriggerType(PosTicketPromotionTrigger.PromotionTriggerTypes triggerType)
        { return (TriggerTypes) triggerType; }

        /// <summary>
        /// Builds a new SaleItemComponent field by field from one of the same type, so the sale
        /// line gets its own component instances rather than the ticket's.
        /// </summary>
        static SaleModel.SaleItemComponent ConvertComponent(SaleModel.SaleItemComponent component)
        {
            return new SaleModel.SaleItemComponent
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
        /// A ticket discount with a SaleLineId becomes a line discount for that line. Without one,
        /// it becomes a ticket-wide discount that also carries the discount's Name. In both cases
        /// BenefitType is converted by numeric cast.
        /// </summary>
        static void ConvertPosTicketManualDiscounts(Sale sale, PosTicket posTicket)
        {
            foreach (var posTicketManualDiscount in posTicket.ManualDiscounts)
            {
                SalePromotion manualDiscount = null;

                if (posTicketManualDiscount.SaleLineId.HasValue)
                    manualDiscount = SaleManualDiscount.CreateManualDiscount(posTicketManualDiscount.SaleLineId.Value,
                        (SaleModel.BenefitTypes) posTicketManualDiscount.BenefitType, posTicketManualDiscount.BenefitAmount);
                else
                    manualDiscount = SaleManualDiscount.CreateTicketDiscount((SaleModel.BenefitTypes) posTicketManualDiscount.BenefitType,
                        posTicketManualDiscount.BenefitAmount, posTicketManualDiscount.Name);

                sale.ManualDiscounts.Add(manualDiscount);
            }
        }

        /// <summary>
        /// Copies the identifying fields of a ticket transaction. It is shared by the refund and
        /// merge cases, so both carry the same set of fields.
        /// </summary>
        static void CopyTransactionInfo(PosTicketTransactionInfo @from, TransactionInfo to)
        {
            to.DeviceId = from.DeviceId;
            to.Guid = from.Guid;
            to.LocationId = from.LocationId;
            to.TicketNumber = from.TicketNumber;
            to.TransacionDate = from.TransactionDate;
            to.TransacionDateUtc = from.TransactionDateUtc;
            to.UserId = from.UserId;
            to.LocationNumber = from.LocationNumber;
            to.DeviceNumber = from.DeviceNumber;
        }

        static OfflineTransactionData ConvertToOfflineTransactionData(PosTicketOfflineTransaction posTicketOfflineTransaction)
        {
            return new OfflineTransactionData
            {
                Created = posTicketOfflineTransaction.Created,
                Id = posTicketOfflineTransaction.Id
            };
        }

        /// <summary>
        /// Field-by-field copy in which CustomerId becomes Id and AllowedPayByInvoice becomes
        /// AllowPaymentOnAccount; every other name matches.
        /// </summary>
        static Customer ConvertToCustomer(PosTicketCustomerInfo posTicketCustomerInfo)
        {
            return new Customer
            {
                BusinessId = posTicketCustomerInfo.BusinessId,
                Email = posTicketCustomerInfo.Email,
                Id = posTicketCustomerInfo.CustomerId,
                Name = posTicketCustomerInfo.Name,
                Number = posTicketCustomerInfo.Number,
                Phone = posTicketCustomerInfo.Phone,
                SendAsEmail = posTicketCustomerInfo.SendAsEmail,
                TaxId = posTicketCustomerInfo.TaxId,
                VatRegistrationNumber = posTicketCustomerInfo.VatRegistrationNumber,
                Website = posTicketCustomerInfo.Website,
                PriceLineId = posTicketCustomerInfo.PriceLineId,
                AllowPaymentOnAccount = posTicketCustomerInfo.AllowedPayByInvoice,
                City = posTicketCustomerInfo.City,
                Country = posTicketCustomerInfo.Country,
                HouseNumber = posTicketCustomerInfo.HouseNumber,
                Remark = posTicketCustomerInfo.Remark,
                Streetname = posTicketCustomerInfo.Streetname,
                ZipCode = posTicketCustomerInfo.ZipCode,
                ContactPerson = posTicketCustomerInfo.ContactPerson
            };
        }

        static void SetupRelatedSales(Sale sale, PosTicket posTicket)
        {
            var linkedSalesLines = posTicket.GetObjectsOfType<PosTicketItemSale>();
            foreach (var itemSale in linkedSalesLines.Where(s => s.RelatedItemSaleId.HasValue))
            {
                SaleLine saleLine = sale.SaleLines.FirstOrDefault(s => s.SaleLineIndex == itemSale.ItemSaleId);
                SaleLine relatedSaleLine = sale.SaleLines.FirstOrDefault(s => s.SaleLineIndex == itemSale.RelatedItemSaleId);
                if (relatedSaleLine != null && saleLine != null)
                {
                    saleLine.RelatedSaleLine = relatedSaleLine;
                    relatedSaleLine.IsRelatedSaleLine = true;
                    // A locked line is refused by DeleteSaleLine and SetSelectedSaleLineQty.
                    relatedSaleLine.Locked = true;
                }
            }
        }

        /// <summary>
        /// SaleLineIndex is taken from ItemSaleId, which is what SetupRelatedSales matches on.
        /// IsWeight becomes AskWeight, and null Components stay null because of the
        /// null-conditional Select.
        /// </summary>
        static SaleLine ConvertPosTicketObjectToSaleLine(PosTicketItemSale itemSale)
        {
            var saleLine = new SaleLine
            {
                Barcode = itemSale.Barcode,
                ItemBrandId = itemSale.ProductBrandId,
                ItemGroupId = itemSale.ItemGroupId,
                ItemId = itemSale.ItemId,
                ItemSubGroupId = itemSale.ItemSubGroupId,
                Price = itemSale.Price,
                Qty = itemSale.Qty,
                SaleLineIndex = itemSale.ItemSaleId,
                SaleLineDetails = ConvertPosTicketSaleLineDetails(itemSale),
                ProductTitle = itemSale.Description,
                ItemDescription = itemSale.ItemDescription,
                VatId = itemSale.VatId,
                VatGroupNumber = itemSale.VatGroupNumber,
                VatPerc = itemSale.VatPerc,
                Returned = itemSale.Returned,
                Refunded = itemSale.Refunded,
                UnitType = (UnitType) itemSale.UnitType,
                Attributes = itemSale.PosTicketAttributes.ToDictionary(),
                FormData = itemSale.FormData.ToList(),
                FormDataPerUnit = itemSale.FormDataPerUnit.ToList(),
                ItemVariantId = itemSale.VariantId,
                AskWeight = itemSale.IsWeight,
                Guid = itemSale.Guid,
                Created = itemSale.Created,
                CreatedUtc = itemSale.CreatedUtc,
                AllowDiscount = itemSale.AlowDiscount,
                VariantCode = itemSale.VariantCode,
                ItemNumber = itemSale.ItemNumber,
                ItemType = itemSale.ItemType,
                TicketDetails = itemSale.TicketDetails,
                VariantDescription = itemSale.VariantDescription,
                Remark = itemSale.Remark,
                Content = itemSale.Content,
                ContentType = itemSale.ContentType,
                SaleLineComponents = itemSale.Components?.Select(ConvertComponent).ToList(),
                Description2 = itemSale.Description2,
                SendToKitchenScreen = itemSale.SendToKitchenScreen,
                ItemGroupNumber = itemSale.ItemGroupNumber,
                ItemSubgroupNumber = itemSale.ItemSubgroupNumber,
                ItemBrandNumber = itemSale.ItemBrandNumber,
            };

            // Notes are built after the initializer because they are derived from the
            // FormDataPerUnit list set there.
            SetSaleLineNotes(saleLine);

            return saleLine;
        }

        /// <summary>
        /// Appends the formatted per-unit form data to the line's Notes. Nothing happens when the
        /// formatted text is blank, and calling it twice appends the text twice.
        /// </summary>
        public static void SetSaleLineNotes(SaleLine saleLine)
        {
            var formDataPerUnitText = FormDataFormatService.FormatPerUnit(saleLine.FormDataPerUnit);

            if (!String.IsNullOrWhiteSpace(formDataPerUnitText))
            {
                if (saleLine.Notes == null)
                    saleLine.Notes = String.Empty;
                
                // A newline separates the new text only when Notes already has visible text; for
                // example, notes "A" plus text "B" become "A", a newline, then "B".
                if (!String.IsNullOrWhiteSpace(saleLine.Notes))
                    saleLine.Notes += Environment.NewLine;
                
                saleLine.Notes += formDataPerUnitText;
            }
        }

        /// <summary>
        /// Weighed items get an empty list. Otherwise one detail is created per whole unit of the
        /// absolute quantity, because the cast to int truncates: Qty 3 gives 3, Qty -2 gives 2, and
        /// Qty 2.5 gives 2.
        /// </summary>
        static List<SaleModel.SaleLineDetail> ConvertPosTicketSaleLineDetails(PosTicketItemSale itemSale)
        {
            if (itemSale.IsWeight)
            {
                return new List<SaleModel.SaleLineDetail>();
            }

            var result = Enumerable.Range(0, (int)Math.Abs(itemSale.Qty)).Select(s => new SaleModel.SaleLineDetail()).ToList();

            // Ticket details are matched to the new details by position. The ticket must not hold
            // more details than that unit count, or result[index] throws
            // ArgumentOutOfRangeException.
            itemSale.SaleLineDetails.ForEach(s =>
            {
                var index = itemSale.SaleLineDetails.IndexOf(s);
                // Each discount is rebuilt from UnitDiscount, PromotionType, PromotionId and a
                // numerically cast BenefitType.
                result[index].SaleLineDiscounts = s.SaleLineDiscounts.Select(d => new SaleModel.SaleLineDiscount(d.UnitDiscount, d.PromotionType, (SaleModel.BenefitTypes) d.BenefitType, d.PromotionId)).ToList();
            });

            return result;
        }


#region Payments

        /// <summary>
        /// The payment type is chosen from GetPaymentTypes by category, or by Id for custom
        /// payments. FirstOrDefault leaves PaymentType null when no matching type exists.
        /// </summary>
        static Payment ConvertPosTicketPayment(PosTicketPayment posTicketPayment)
        {
            var paymentTypes = SaleModel.PaymentType.GetPaymentTypes();

            switch (posTicketPayment.ObjectType)
            {
                case TicketObjectTypes.CashPayment:
                    return new Payment
                        {
                            Amount = posTicketPayment.Amount,
                            CurrencyAmount = posTicketPayment.CurrencyAmount,
                            PaymentType = paymentTypes.FirstOrDefault(t => t.PaymentTypeCategory == PaymentTypeCategory.Cash)
                        };
                case TicketObjectTypes.EftPayment:
                    // FullCardName goes to CardName and the ticket's CardName to MappedCardName,
                    // the same split PaymentService.Pay makes between originalCardName and
                    // cardName.
                    var eftPayment = posTicketPayment as PosTicketEftPayment;
                    return new Payment
                        {
                            Amount = posTicketPayment.Amount,
                            CurrencyAmount = posTicketPayment.CurrencyAmount,
                            PaymentType = paymentTypes.FirstOrDefault(t => t.PaymentTypeCategory == PaymentTypeCategory.Eft),
                            IsSuccess = eftPayment.Successful,
                            CardName = eftPayment.FullCardName,
                            MappedCardName = eftPayment.CardName,
                            ProviderType = eftPayment.ProviderType,
                            Remark = eftPayment.Remark,
                            PaymentResultData = eftPayment.EftResultData,
                            TerminalId = eftPayment.TerminalId,
                            EftPrintLines = eftPayment.TicketPrintLines,
                            EftSignatureRequired = eftPayment.SignatureRequired,
                            EftTransactionIdentifier = eftPayment.EftTransactionIdentifier
                        };
                // Food ticket payments map to the Voucher payment category.
                case TicketObjectTypes.FoodTicketPayment:
                    return new Payment
                        {
                            Amount = posTicketPayment.Amount,
                            CurrencyAmount = posTicketPayment.CurrencyAmount,
                            PaymentType = paymentTypes.FirstOrDefault(t => t.PaymentTypeCategory == PaymentTypeCategory.Voucher)
                        };
                case TicketObjectTypes.LoyaltyCard:
                    // A loyalty payment also carries the burned points, loyalty schema, card
                    // barcode and customer.
                    var loyaltyCardPayment = posTicketPayment as PosLoyaltyCardPayment;
                    return new Payment
                    {
                        Amount = posTicketPayment.Amount,
                        BurnedPoints = loyaltyCardPayment.BurnedPoints,
                        PaymentType = paymentTypes.FirstOrDefault(t => t.PaymentTypeCategory == PaymentTypeCategory.Loyalty),
                        SchemaId = loyaltyCardPayment.SchemaId,
                        LoyaltyCardBarcode = loyaltyCardPayment.Barcode,
                        CustomerId = loyaltyCardPayment.CustomerId,
                        CurrencyAmount = posTicketPayment.CurrencyAmount
                    };
                default:
                    // Any other payment must be a PosTicketCustomPayment, whose Id selects the
                    // payment type. Anything else returns null, and the caller skips null.
                    var customPayment = posTicketPayment as PosTicketCustomPayment;
                    if (customPayment == null)
                        return null;
                    return new Payment
                        {
                            Amount = posTicketPayment.Amount,
                            CurrencyAmount = posTicketPayment.CurrencyAmount,
                            PaymentType = paymentTypes.FirstOrDefault(t => t.Id == customPayment.Id)
                        };
            }
        }
#endregion Payments
    }
}
