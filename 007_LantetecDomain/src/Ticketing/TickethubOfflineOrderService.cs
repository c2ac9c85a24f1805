/*
 * Fetches resellers and a reseller's ticket assortment from the ticketing web service and turns
 * them into point-of-sale reseller and item models. It also fills in the order payment of sales
 * that are offline orders. Both fetch methods call the authenticated web service, log what came
 * back, and return null on a null response or on any exception, so callers must tell null
 * (failure) apart from an empty list. Assortment entries are mapped one by one, rejected ones are
 * dropped and the rest are sorted by name. Reseller search reads the company id and order
 * references read the device id, both from the shared global state.
 */
using Alvono.Forms.Interfaces;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket.Enums;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using ItemType = VeltaZa.Common.Models.VeltaZa.Enums.ItemType;
using static Alvono.SaleModel.Sale;

namespace Lantetec.Domain.Ticketing
{
    public class TickethubOfflineOrderService : Interfaces.IOfflineOrderService
    {
        /// <summary>
        /// Receives information, warning and exception entries from the two fetch methods and from
        /// the item mapping.
        /// </summary>
        private readonly ILogService _logService;
        /// <summary>
        /// Performs the authenticated GET requests: both fetch methods pass a relative path with a
        /// query string and get back the deserialized response.
        /// </summary>
        private readonly TickethubWebservice _tickethubWebservice;
        /// <summary>
        /// Supplies the company id that limits reseller searches and the device id embedded in
        /// order references.
        /// </summary>
        private readonly IGlobalState _globalState;
        /// <summary>
        /// Used only to resolve a VAT id from an item's VAT percentage at the current time.
        /// </summary>
        private readonly OnlineOrderConverter _onlineOrderConverter;

        /// <summary>
        /// Stores the four services as given, with no null checks, for use by the methods below.
        /// </summary>
        public TickethubOfflineOrderService(ILogService logService, TickethubWebservice tickethubWebservice, IGlobalState globalState, OnlineOrderConverter onlineOrderConverter)
        {
            _logService = logService;
            _tickethubWebservice = tickethubWebservice;
            _globalState = globalState;
            _onlineOrderConverter = onlineOrderConverter;
        }

        /// <summary>
        /// Returns the reseller's sellable ticket items sorted by name. It returns an empty list
        /// when MapItem rejects every entry, and null when the service returns nothing or anything
        /// throws. Example: three item details where one has no prices yield two items, ordered by
        /// Name.
        /// </summary>
        public async Task<IReadOnlyList<Item>> GetResellerItems(ResellerInfo reseller)
        {
            try
            {
                // Requests the assortment for reseller.Id and receives it deserialized into
                // ResellerAssortment.
                var response = await _tickethubWebservice.GetWithAuthentification<ResellerAssortment>($"/reseller/GetResellerAssortment?resellerId={reseller.Id}");
                // Logs the response through ResellerAssortment.ToString, which reports the item
                // count, or NULL when nothing came back.
                _logService.Information(this, $"API returned {response?.ToString() ?? "NULL"} for reseller '{reseller.ToString()}'", nameof(GetResellerItems));
                // A null response is reported to the caller the same way as a failure.
                if (response == null)
                    return null;

                // MapItem returns null for rejected entries, and the Where removes them before
                // sorting. The query is deferred, so mapping only runs at ToList below.
                var result = response.ItemDetails.Select(MapItem)
                    .Where(i => i != null)
                    .OrderBy(i => i.Name);
                // Because the list is materialized inside the try, an exception raised while
                // mapping any item is caught and logged like a request failure. The whole result
                // then becomes null rather than a partial list.
                return result.ToList();
            }
            catch (Exception e)
            {
                // Adds the reseller's text form as context, then swallows the exception and
                // returns null instead of rethrowing.
                _logService.Exception(this, e, false, "GetResellerItems", $"Reseller: {reseller.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Searches the company's resellers by name and maps each to ResellerInfo. It returns an
        /// empty list for short input, and null on a null response or any exception.
        /// </summary>
        public async Task<IList<ResellerInfo>> GetResellers(string searchText)
        {
            // Search text shorter than three characters returns an empty list without calling the
            // service: "Am" returns nothing, while "Ams" sends a query.
            if (searchText.Length < 3)
                return new List<ResellerInfo>();

            // Read before the try; the search is limited to this administration id.
            var companyId = _globalState.CompanyBusinessId;
            try
            {
                // Escaping with Uri.EscapeDataString keeps spaces or & in the name from breaking
                // the query string: "A & B" is sent as A%20%26%20B.
                var response = await _tickethubWebservice.GetWithAuthentification<IList<ResellerSO>>($"/reseller/GetResellersBy?administrationId={companyId}&name={Uri.EscapeDataString(searchText)}");
                // Logs only the number of resellers returned, or NULL.
                _logService.Information(this, "API returned " + (response?.Count.ToString() ?? "NULL") + " resellers", nameof(GetResellers));
                if (response == null)
                    return null;

                // Maps each reseller one to one, keeping the response order. Unlike items, none
                // are filtered out.
                return response.Select(MapReseller)
                    .ToList();
            }
            catch (Exception e)
            {
                // Failure yields null, so callers see null for an error and an empty list for a
                // too-short search.
                _logService.Exception(this, e, false, "GetResellers");
                return null;
            }
        }

        /// <summary>
        /// Copies the identity fields and derives two flags from TypeId alone. IsOffline is true
        /// for type ids 4, 5 and 8, and IsPrepayment is false only for 3 and 5. Examples: TypeId 5
        /// gives offline without prepayment, TypeId 4 gives offline with prepayment, and TypeId 3
        /// gives neither. ResellerTypeName is the matching ResellerTypes member name, or the number
        /// itself as text when no member matches.
        /// </summary>
        private static ResellerInfo MapReseller(ResellerSO reseller)
            => new ResellerInfo()
            {
                Name = reseller.Name,
                CompanyId = reseller.AdministrationId,
                Id = reseller.ResellerId,
                IsOffline = reseller.TypeId == 5 ||
                            reseller.TypeId == 4 ||
                            reseller.TypeId == 8,
                IsPrepayment = reseller.TypeId != 5 && reseller.TypeId != 3,
                ResellerTypeName = ((ResellerTypes)reseller.TypeId).ToString(),
                CompanyCode = reseller.AdministrationCode

            };

        /// <summary>
        /// Converts one assortment entry into a ticket Item. It returns null with a warning when
        /// the entry or its item is null, when it has no ticket-category prices, or when its VAT
        /// percentage resolves to no VAT id. The checks run in that order, so the log names only
        /// the first reason.
        /// </summary>
        private Item MapItem(ResellerAssortmentItemDetail item)
        {
            // No id is logged here because none is available.
            if (item == null || item.Item == null)
            {
                _logService.Warning(this, "Item null", nameof(MapItem));
                return null;
            }

            // Without at least one price entry there would be no variants or prices to build
            // below, so such items are dropped.
            if (!item.ItemPricesWithTicketCategories.Any())
            {
                _logService.Warning(this, $"Item {item.Item.ItemId} does not have prices", nameof(MapItem));
                return null;
            }

            // Looks up the VAT id for the item's percentage at the current time; null means no
            // match, and the item is skipped.
            var vatId = _onlineOrderConverter.ResolveVatId(item.Item.VatPercentage, DateTime.Now);
            if (vatId == null)
            {
                _logService.Warning(this, $"Item {item.Item.ItemId} unknown vat for rate {item.Item.VatPercentage}", nameof(MapItem));
                return null;
            }

            // Every mapped item is active and of ticket type. Its VatGroup is built on the spot
            // with one rate equal to the item's own percentage, and both VatGroupId fields take
            // the resolved id, which is non-null here. Each price entry becomes both an
            // ItemVariant and an ItemPrice keyed by TicketCategoryId, which links each price to
            // its variant. The variant's Code and Number are that id too, and a missing
            // OrderPriority becomes 0. Example: category 3 with price 12.00 and purchase price
            // 8.00 gives variant 3, code "3", and a price of 12.00 for variant 3.
            var result = new Item()
            {
                ItemId = item.Item.ItemId,
                Number = item.Item.ItemNumber.ToString(),
                Name = item.Item.Description,
                Status = ItemStatus.Active,
                ItemType = ItemType.Ticket,
                VatPercentage = item.Item.VatPercentage,
                VatGroupId = vatId.GetValueOrDefault(),
                VatGroup = new VatGroup()
                {
                    VatGroupId = vatId.GetValueOrDefault(),
                    VatRates = new List<VatRate>()
                    {
                        new VatRate()
                        {
                            // The single rate starts at today's date with no time part, while the
                            // VAT id was resolved against the current moment.
                            Percentage = item.Item.VatPercentage,
                            StartDate = DateTime.Today
                        }
                    }
                },
                ItemTicketInfo = new ItemTicketInfo()
                {
                    ReservationNeeded = item.Item.ReservationNeeded,
                    CapacityItemId = item.Item.CapacityItemId,
                    AttractionCode = item.Item.AttractionCode,
                    KioskMemo = item.Item.KioskMemo,
                    ValidTimeInMinutes = item.Item.ValidTimeInMinutes,
                    VmrGroupId = item.Item.VmrGroupId
                },
                ItemVariants = item.ItemPricesWithTicketCategories.Select(p =>
                        new ItemVariant()
                        {
                            ItemVariantId = p.TicketCategoryId,
                            Code = p.TicketCategoryId.ToString(),
                            Number = p.TicketCategoryId,
                            Description = p.TicketCategory,
                            PrintTicket = (PrintTicket)p.PrintTicket,
                            OrderPriority = p.OrderPriority.GetValueOrDefault()
                        }).ToList(),
                ItemPrices = item.ItemPricesWithTicketCategories.Select(p =>
                    new ItemPrice()
                    {
                        ItemVariantId = p.TicketCategoryId,
                        Price = p.Price,
                        PurchasePrice = p.PurchasePrice
                    }).ToList(),
            };
            return result;
        }

        /// <summary>
        /// Adds, updates or removes the single order payment of an offline-order sale so that it
        /// matches the sale lines. Sales without order info, or not flagged offline, are left
        /// untouched. Calling it again after the lines change recomputes the same payment instead
        /// of adding a second one.
        /// </summary>
        public void HandlePayment(Sale sale)
        {
            // The null check comes first because the order info may be absent; only orders flagged
            // offline get an order payment.
            if (sale.PosTicketOrderInfo != null && sale.PosTicketOrderInfo.IsOfflineOrder)
            {
                // Finds the order payment by its payment type name, which is how repeated calls
                // reuse the payment added earlier.
                var payment = sale.Payments.FirstOrDefault(p => p.PaymentType.Name == "OrderPayment");
                if (payment == null)
                {
                    // Builds a payment type with id 9999 and name OrderPayment in the order
                    // category, and marks the payment successful at once. The name must stay
                    // "OrderPayment" for the lookup above to find it again.
                    payment = new Payment
                    {
                        PaymentType = new PaymentType(9999, "OrderPayment", PaymentTypeCategory.Order, null, default(FontIconEnum), true, TicketTypeEnum.OrderPayment, true, "", default(EftProviderType), null),
                        IsSuccess = true
                    };
                    // The payment is added before its amount is known and may be removed again
                    // below if the amount comes out as zero.
                    sale.Payments.Add(payment);
                }

                // Prepayment orders are paid for the sum of the line margins, with missing margins
                // counting as 0; other orders are paid for the sum of the line amounts. Example:
                // lines with margins 5.80 and null and amounts 20.50 and 14.00 give 5.80 for a
                // prepayment order and 34.50 otherwise.
                if (sale.PosTicketOrderInfo.IsPrepayment)
                {
                    payment.Amount = sale.SaleLines.Sum(s => s.LineMargin ?? 0);
                }
                else
                {
                    payment.Amount = sale.SaleLines.Sum(s => s.Amount);
                }

                // Only an amount of exactly zero removes the payment, including one added just
                // above, so a sale with nothing to settle carries no order payment. A negative
                // amount is kept.
                if (payment.Amount == 0)
                {
                    sale.Payments.Remove(payment);
                }

                // Copies the sale's total into the order info last, after the payment list has
                // been settled.
                sale.PosTicketOrderInfo.TotalAmount = sale.TotalAmount;
            }
        }

        /// <summary>
        /// Builds a reference from the prefix MPOS, the device id left-padded with zeros to four
        /// characters, the number unpadded, and the local time as yyMMddHHmm. Example: device 7 and
        /// number 15 give MPOS000715 followed by ten timestamp digits. A device id longer than four
        /// digits is kept whole. Two calls with the same device and number within the same minute
        /// return the same reference.
        /// </summary>
        public string GenerateOrderReference(int number)
        {
            return $"MPOS{_globalState.DeviceId.ToString().PadLeft(4, '0')}{number}{DateTime.Now:yyMMddHHmm}";
        }


        private const string _resellerItems = @"{
    ""itemDetails"": [
        {
            ""item"": {
                ""itemId"": 2,
                ""itemNumber"": 121531,
                ""attractionCode"": ""301"",
                ""description"": ""Amsterdam Icebar"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": true,
                ""capacityItemId"": 11,
                ""validationType"": 1,
                ""validTimeInMinutes"": null,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Address: Amstel 194-196.check in 20 minutes before your starting time. Buy your party picture in advance"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": null,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 20.5000,
                    ""purchasePrice"": 14.7000,
                    ""priceModified"": ""2019-12-05T15:33:14.45"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 14.0000,
                    ""purchasePrice"": 8.7300,
                    ""priceModified"": ""2019-12-05T15:33:32.583"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 44,
                ""itemNumber"": 121501,
                ""attractionCode"": ""320"",
                ""description"": ""Red Light Secrets"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": null,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Address: Oudezijds Achterburgwal 60H. Open: daily from 10.00-23.30h. Min. age 18 years."",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": null,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 12.5000,
                    ""purchasePrice"": 9.1000,
                    ""priceModified"": ""2019-12-05T15:34:45.727"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 58,
                ""itemNumber"": 121517,
                ""attractionCode"": ""341"",
                ""description"": ""The Amsterdam Dungeon"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": true,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": null,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Address: Rokin 78. Daily admission between 11.00-18.00 (Fri/Sat till 19.00)"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": null,
                ""itemConfigurationId"": 46
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 20.5000,
                    ""purchasePrice"": 15.7500,
                    ""priceModified"": ""2020-01-05T15:20:29.27"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 4
                },
                {
                    ""price"": 16.5000,
                    ""purchasePrice"": 12.1700,
                    ""priceModified"": ""2020-01-05T15:20:29.283"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 4
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 59,
                ""itemNumber"": 121518,
                ""attractionCode"": ""310"",
                ""description"": ""Body Worlds"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": null,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Address: Damrak 66. Open: Sun-Fri 09.00-20.00h/Sat 09.00-22.00h. last admidssion 1 hour before closing time"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": null,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 20.5000,
                    ""purchasePrice"": 19.5000,
                    ""priceModified"": ""2019-12-05T15:34:01.413"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 13.5000,
                    ""purchasePrice"": 12.5000,
                    ""priceModified"": ""2019-12-05T15:34:01.413"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 81,
                ""itemNumber"": 121545,
                ""attractionCode"": ""223"",
                ""description"": ""CSA Boat 24h"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": 1500,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Dep. daily every 25 min. from 10.00-17.00h. Ticket valid 24 hours. Download our app for info: citysightseeing Amsterdam"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": 1,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 22.0000,
                    ""purchasePrice"": 12.5000,
                    ""priceModified"": ""2019-12-23T13:53:49.417"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 11.0000,
                    ""purchasePrice"": 6.2500,
                    ""priceModified"": ""2019-12-23T13:53:49.417"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 89,
                ""itemNumber"": 121553,
                ""attractionCode"": ""215"",
                ""description"": ""CSA Bus 24h"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": 1440,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Dep. every 20 min. from 09.30-17.15h. Ticket valid 24 hours. Download our app for info: citysightseeing Amsterdam"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": 1,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 21.0000,
                    ""purchasePrice"": 10.5000,
                    ""priceModified"": ""2019-12-31T14:17:33.263"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 10.5000,
                    ""purchasePrice"": 5.2500,
                    ""priceModified"": ""2019-12-31T14:17:33.263"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 99,
                ""itemNumber"": 121563,
                ""attractionCode"": ""130"",
                ""description"": ""Countryside & Windmills 5,5 hr"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": true,
                ""capacityItemId"": 13,
                ""validationType"": 1,
                ""validTimeInMinutes"": null,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Dep. location: Harbour Kiosk, Example Quay 1, IJhal Central Station. Check-in 30 minutes before departure"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": null,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 59.0000,
                    ""purchasePrice"": 44.2500,
                    ""priceModified"": ""2019-12-05T14:47:03.597"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 29.5000,
                    ""purchasePrice"": 26.6000,
                    ""priceModified"": ""2019-12-05T14:47:03.597"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 110,
                ""itemNumber"": 121592,
                ""attractionCode"": ""217"",
                ""description"": ""CSA Bus & Boat 24h"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": 1500,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Dep. every 20 min. from 09.30-17.15h. Ticket valid 24 hours. Download our app for info: citysightseeing Amsterdam"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": 1,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 25.0000,
                    ""purchasePrice"": 14.0000,
                    ""priceModified"": ""2019-12-18T12:56:27.433"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 12.5000,
                    ""purchasePrice"": 7.0000,
                    ""priceModified"": ""2019-12-18T12:56:27.433"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 120,
                ""itemNumber"": 121704,
                ""attractionCode"": ""219"",
                ""description"": ""CSA Bus & Boat 48h"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": 2940,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Dep. every 20 min. from 09.30-17.15h. Ticket valid 48 hours. Download our app for info: citysightseeing Amsterdam"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": 1,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 36.0000,
                    ""purchasePrice"": 19.5000,
                    ""priceModified"": ""2019-12-18T11:58:18.913"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                },
                {
                    ""price"": 18.0000,
                    ""purchasePrice"": 9.7500,
                    ""priceModified"": ""2019-12-18T11:58:18.913"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 3
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 1713,
                ""itemNumber"": 134653,
                ""attractionCode"": ""688"",
                ""description"": ""Heineken Experience (cap)"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": true,
                ""capacityItemId"": 95,
                ""validationType"": 0,
                ""validTimeInMinutes"": null,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Address: Stadhouderskade 78. No alcohol under 18 year"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": null,
                ""itemConfigurationId"": 4
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 18.0000,
                    ""purchasePrice"": 15.0000,
                    ""priceModified"": ""2019-11-25T12:03:38.417"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 4
                },
                {
                    ""price"": 14.5000,
                    ""purchasePrice"": 9.3800,
                    ""priceModified"": ""2019-11-25T12:03:38.433"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 2,
                    ""ticketCategory"": ""Child"",
                    ""printTicket"": 4
                }
            ]
        },
        {
            ""item"": {
                ""itemId"": 2657,
                ""itemNumber"": 143146,
                ""attractionCode"": ""853"",
                ""description"": ""CSA Family Ticket (2 adult + 2 children)"",
                ""vatId"": 1,
                ""vatPercentage"": 9.00,
                ""reservationNeeded"": false,
                ""capacityItemId"": null,
                ""validationType"": 1,
                ""validTimeInMinutes"": 1500,
                ""barcodeUseType"": null,
                ""kioskMemo"": ""Dep. every 20 min. from 09.30-17.15h. Ticket valid 24 hours. Download our app for info: citysightseeing Amsterdam"",
                ""doNotPrintTicket"": false,
                ""vmrGroupId"": 1,
                ""itemConfigurationId"": null
            },
            ""itemPricesWithTicketCategories"": [
                {
                    ""price"": 62.5000,
                    ""purchasePrice"": 35.0000,
                    ""priceModified"": ""2020-01-02T15:40:22.463"",
                    ""purchasePriceModified"": ""2019-11-13T16:15:28.803"",
                    ""ticketCategoryId"": 1,
                    ""ticketCategory"": ""Adult"",
                    ""printTicket"": 3
                }
            ]
        }
    ],
    ""packageDetails"": []
}";
    }
}
