/*
 * Builds sale lines for an item. The single-line CreateSaleLine resolves a price through
 * SaleItemPriceService unless one is given, then copies item, variant and price data onto a new
 * SaleLine. It then derives the price source, builds notes from the variant and timeslot, and
 * attaches ticket details for tourism items. The list overload creates one line per ticket
 * category selection, using the selection's own price and quantity. Both overloads build the
 * product title with FormatTitle.
 */
using Alvono.Base.PosTicket;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using VeltaZa.Common.Models.VeltaZa.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.SaleEngine.Services
{
    public static class SaleLineCreateService
    {
        /// <summary>
        /// Throws InvalidOperationException "NoPrice" when no price is passed and the lookup finds
        /// none; the lookup uses the current UTC time. A title argument overrides both ProductTitle
        /// and ItemDescription.
        /// </summary>
        public static SaleLine CreateSaleLine(SaleItem item, int index, int locationId, bool fallbackPriceline, int? priceLineId, int? saleChannelId, TimeSpan? offset = null, string barcode = null, SaleItemVariant itemVariant = null, SaleItemPrice manualPrice = null, decimal qty = 1.0M, Dictionary<string, string> attributes = null, string title = null, SaleTimeslot timeslot = null)
        {
            if (manualPrice == null)
                manualPrice = SaleItemPriceService.GetPrice(item.ItemPrices, locationId, fallbackPriceline, priceLineId, saleChannelId, offset, itemVariant?.ItemVariantId);
            if (manualPrice == null)
                throw new InvalidOperationException("NoPrice");
            // Components are those whose master variant id equals the chosen variant's id, so with
            // no variant only components with a null master variant id are kept. A null attributes
            // argument gives an empty dictionary.
            var result = new SaleLine()
            {
                ItemId = item.ItemId,
                ItemNumber = item.Number,
                ProductTitle = title ?? FormatTitle(item, itemVariant, timeslot: timeslot),
                ItemDescription = title ?? item.Name,
                VariantDescription = itemVariant?.Description,
                Price = manualPrice.Price,
                Barcode = barcode,
                Qty = qty,
                SaleLineIndex = index,
                AllowDiscount = item.AllowDiscount,
                SaleLineComponents = item.ItemComponents.Where(c => c.MasterItemVariantId == itemVariant?.ItemVariantId).ToList(),
                ItemVariantId = itemVariant?.ItemVariantId,
                VariantCode = itemVariant?.Code,
                VatPerc = item.VatPerc,
                VatId = item.VatId,
                VatGroupNumber = item.VatGroupNumber,
                Attributes = attributes ?? new Dictionary<string, string>(),
                UnitType = item.UnitType,
                AskWeight = item.AskWeight,
                ItemType = item.ItemType,
                Notes = string.Empty,
                Timeslot = timeslot,
                AgeGroup = item.AgeGroup,
                PurchasePrice = manualPrice?.PurchasePrice,

                Item = item,
                Description2 = item.Description,
                EarnLoyaltyPoints = item.EarnLoyaltyPoints,
                SendToKitchenScreen = item.SendToKitchenScreen,
                ItemGroupNumber = item.ItemGroupNumber,
                ItemSubgroupNumber = item.ItemSubGroupNumber,
                ItemBrandNumber = item.ItemBrandNumber,
                ItemSubGroupId = item.ItemSubGroupId,
                ItemGroupId = item.ItemGroupId,
                ItemBrandId = item.ItemBrandId,

                AllowRefund = item.AllowRefund,
                KitchenGroupId = item.KitchenGroupId,
                PackageDepositId = item.PackageDepositId,
            };
            // Price source precedence is asked, then selected, then a non-blank barcode, else
            // calculated. A scanned price marked WasSelected is therefore recorded as Selected.
            if (manualPrice.WasAsked)
                result.PriceSource = SaleLinePriceSource.Asked;
            else if (manualPrice.WasSelected)
                result.PriceSource = SaleLinePriceSource.Selected;
            else if (!string.IsNullOrWhiteSpace(barcode))
                result.PriceSource = SaleLinePriceSource.Barcode;
            else
                result.PriceSource = SaleLinePriceSource.Calculated;

            // The variant description goes into the notes only when the variant has a non-blank
            // code.
            if (itemVariant != null && !string.IsNullOrWhiteSpace(itemVariant.Code))
                result.Notes += itemVariant.Description;

            // Notes read like "Large, Today 14:00". The day is "Today" when the start falls on the
            // local current date, otherwise it is a day/month text. Whole-day slots leave the hour
            // empty, and the comma is added only when variant text is already present.
            if (timeslot != null)
            {
                var day = timeslot.Start.Date == DateTime.Today ? "Today" : timeslot.Start.ToString("dd/MMM");
                var hour = timeslot.IsForWholeDay ? string.Empty : timeslot.Start.ToString("HH:mm");

                if (result.Notes != string.Empty)
                    result.Notes += ", ";

                result.Notes += day + " " + hour;
            }

            // Tourism lines get ticket details, and the commission is copied from the line's
            // UnitMargin after all price fields have been set.
            if (item.ItemType == ItemType.Tourism)
            {
                result.TicketDetails = CreateTicketDetails(item.TicketInfo, itemVariant, timeslot);
                result.TicketDetails.UnitCommission = result.UnitMargin;
            }

            return result;
        }

        /// <summary>
        /// Each source may be null: missing ticket info or variant yields null values and false
        /// flags. The ticket is open only for a whole-day timeslot.
        /// </summary>
        private static PosTicketTicketDetails CreateTicketDetails(SaleItemTicketInfo itemTicketInfo, SaleItemVariant variant, SaleTimeslot timeslot)
        {
            return new PosTicketTicketDetails()
            {
                KioskMemo = itemTicketInfo?.KioskMemo,
                Memo = itemTicketInfo?.Memo,
                ReservationNeeded = itemTicketInfo?.ReservationNeeded ?? false,
                ValidTimeInMinutes = itemTicketInfo?.ValidTimeInMinutes,
                Timeslot = timeslot?.Start,
                TimeslotId = timeslot?.TimeslotId,
                IsOpenTicket = timeslot?.IsForWholeDay ?? false,
                GenerateBarcode = variant?.GenerateBarcode ?? false,
                AttractionCode = itemTicketInfo?.AttractionCode,
                VmrGroupId = itemTicketInfo?.VmrGroupId,
                BarcodeSymbologyId = itemTicketInfo?.BarcodeSymbologyId
            };
        }

        /// <summary>
        /// Selections with zero quantity are skipped without using an index, so quantities 2, 0, 1
        /// starting at index 5 give two lines with indexes 5 and 6. Prices come from the
        /// selections, so there is no price lookup and no NoPrice check. Price source, notes and
        /// ticket details are not set here.
        /// </summary>
        public static List<SaleLine> CreateSaleLine(SaleItem item, IList<SaleTicketCategorySelection> itemList, int index, int locationId, string barcode = null, SaleItemVariant itemVariant = null, Dictionary<string, string> attributes = null)
        {
            var result = new List<SaleLine>();
            foreach (var p in itemList)
            {
                if (p.Quantity != 0)
                {
                    var saleLine = new SaleLine()
                    {
                        ItemId = item.ItemId,
                        ProductTitle = FormatTitle(item, itemVariant, p.Description),
                        ItemDescription = item.Name,
                        VariantDescription = itemVariant?.Description,
                        Price = p.Price,
                        Qty = p.Quantity,
                        SaleLineIndex = index,
                        AllowDiscount = item.AllowDiscount,
                        SaleLineComponents = item.ItemComponents.Where(c => c.MasterItemVariantId == itemVariant?.ItemVariantId).ToList(),
                        ItemVariantId = itemVariant?.ItemVariantId,
                        VatPerc = item.VatPerc,
                        VatGroupNumber = item.VatGroupNumber,
                        VatId = item.VatId,
                        UnitType = item.UnitType,
                        AskWeight = item.AskWeight,
                        Barcode = barcode,
                        EarnLoyaltyPoints = item.EarnLoyaltyPoints,
                        Description2 = item.Description,
                        SendToKitchenScreen = item.SendToKitchenScreen,
                        PackageDepositId = item.PackageDepositId,
                    };

                    // Without attributes, the line keeps whatever Attributes value SaleLine gives
                    // it by default.
                    if (attributes != null)
                        saleLine.Attributes = attributes;

                    result.Add(saleLine);
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Appends the unit type in parentheses for non-Unit items and the ticket description after
        /// a dash. For example, item Tour with unit type Unit and description Adult gives "Tour -
        /// Adult".
        /// </summary>
        private static string FormatTitle(SaleItem item, SaleItemVariant itemVariant = null, string ticketDescription = null, SaleTimeslot timeslot = null)
        {
            string title = item.Name;
            if (item.UnitType != UnitTypes.Unit)
                title += " (" + item.UnitType.ToString() + ")";
            if (!string.IsNullOrWhiteSpace(ticketDescription))
                title += " - " + ticketDescription;
            return title;
        }
    }
}
