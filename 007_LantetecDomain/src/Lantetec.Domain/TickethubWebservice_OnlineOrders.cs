/*
 * Adapts an authenticated ticketing webservice to the IOnlineOrderService contract. Lookups by
 * barcode or search term fetch SalesOrderSO records, and MapOrder turns each one into an
 * OnlineOrder with flags for whether it may be selected, updated, rebooked or confirmed. Update
 * and Rebook work the other way: they build request objects from an OnlineOrder and post them.
 * Every public call logs its outcome and swallows exceptions, returning null or false instead, so
 * callers must treat those values as failure. The logged-in user and company id are read from the
 * shared global state at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Ticketing;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Alvono.Base.Extensions;

namespace Lantetec.Domain
{
	public class TickethubOnlineOrderService : IOnlineOrderService
	{
		private readonly ILogService _logService;
		private readonly TickethubWebservice _tickethubWebservice;
		/// <summary>
		/// Read on every mapping and update, so the company and user in effect at call time decide
		/// the administration checks and who a change is recorded against.
		/// </summary>
		private readonly IGlobalState _globalState;

		public TickethubOnlineOrderService(ILogService logService, TickethubWebservice tickethubWebservice, IGlobalState globalState)
		{
			_logService = logService;
			_tickethubWebservice = tickethubWebservice;
			_globalState = globalState;
		}

		/// <summary>
		/// Returns null both when the service finds no order and when the request or the mapping
		/// throws; the exception is logged with the barcode and not rethrown.
		/// </summary>
		public async Task<OnlineOrder> GetByBarcode(string barcode)
		{
			try
			{
				SalesOrderSO order = await _tickethubWebservice.GetWithAuthentification<SalesOrderSO>($"/SalesOrder/GetByBarcode?barcode={barcode}");

				_logService.Information(this, $"API returned order {order?.SalesOrderId} for barcode {barcode}");

				return MapOrder(order);
			}
			catch (Exception exception)
			{
				_logService.Exception(this, exception, false, nameof(GetByBarcode), $"Term: {barcode}");
				return null;
			}
		}

		/// <summary>
		/// Results are sorted newest order date first before mapping, and Reload relies on that
		/// order. A null term makes Uri.EscapeDataString throw, so it ends in the catch and yields
		/// null, the same as a null response.
		/// </summary>
		public async Task<IReadOnlyList<OnlineOrder>> Search(string term)
		{
			try
			{
				IList<SalesOrderSO> ordersSo = await _tickethubWebservice.GetWithAuthentification<IList<SalesOrderSO>>($"/SalesOrder/GetSalesOrders?searchString={Uri.EscapeDataString(term)}");

				_logService.Information(this, $"API returned {ordersSo?.Count.ToString() ?? "NULL"} orders for term '{term}'");

				return ordersSo?.OrderByDescending(o => o.OrderDate).Select(MapOrder).ToList();
			}
			catch (Exception exception)
			{
				_logService.Exception(this, exception, false, nameof(Search), $"Term: {term}");
				return null;
			}
		}

		/// <summary>
		/// Sends the current line quantities and a recomputed paid total. A null order fails inside
		/// MapUpdate, is logged and gives false, as does any webservice error.
		/// </summary>
		public async Task<bool> Update(OnlineOrder order)
		{
			try
			{
				SalesOrderUpdateLineQuantitiesRequest request = MapUpdate(order);
				bool result = await _tickethubWebservice
					.PostWithAuthentification("/SalesOrder/UpdateOrderLineQuantities", request);

				_logService.Information(this, $"OrderId: {order.SalesOrderId}, result: {result}");

				return result;
			}
			catch (Exception exception)
			{
				_logService.Exception(this, exception, false, nameof(Update), $"OrderId: {order?.SalesOrderId}");
				return false;
			}
		}

		/// <summary>
		/// Moves one timeslot per call: the request holds a single line from OldTimeslotId to
		/// NewTimeslotId with no package id. Gives true only when the result status is Success; a
		/// null result, any other status or an exception gives false.
		/// </summary>
		public async Task<bool> Rebook(OnlineOrder order, OnlineOrderRebooking rebookInfo)
		{
			try
			{
				RebookingResult rebookingResult = await _tickethubWebservice.PostWithAuthentification<RebookingRequest, RebookingResult>(
					"/reservation/rebook", new RebookingRequest(order.ReservationBookingId.GetValueOrDefault(), new RebookingRequestLine(rebookInfo.OldTimeslotId, rebookInfo.NewTimeslotId.GetValueOrDefault(), null)));
			
				_logService.Information(this, $"API returned {rebookingResult?.RebookingResultStatus}, msg: {rebookingResult?.Message} for booking {order.ReservationBookingId}, old TS {rebookInfo.OldTimeslotId}, new TS {rebookInfo.NewTimeslotId}");

				return rebookingResult?.RebookingResultStatus == RebookingResultStatus.Success;
			}
			catch (Exception exception)
			{
				_logService.Exception(this, exception, false, nameof(Rebook), null);
				return false;
			}
		}

		/// <summary>
		/// Fetches the order again by its reference through Search and takes the first hit. After
		/// Search's sort, that is the most recent order with that reference; the result is null
		/// when nothing matches or the search fails.
		/// </summary>
		public async Task<OnlineOrder> Reload(OnlineOrder order)
		{
			if (order == null) return null;

			return (await Search(order.OrderReference))?.FirstOrDefault();
		}

		/// <summary>
		/// Any line with a timeslot makes the order rebookable; an order with an empty line list
		/// gives false.
		/// </summary>
		private bool CanRebook(SalesOrderSO order)
		{
			return order.SalesOrderLines.Any(l => l.TimeSlotId.HasValue);
		}

		/// <summary>
		/// Requires one of the three helper checks on payment or channel to pass, and rejects
		/// orders that match either of the two helper exclusions or are Closed; for example, a
		/// Closed fully paid order gives false.
		/// </summary>
		private bool CanUpdate(SalesOrderSO order)
		{
			return (OnlineOrderHelper.IsFullyPaidOrder(order) || OnlineOrderHelper.IsKasOrder(order) || OnlineOrderHelper.IsOnlineGroupOrder(order))
										&& !OnlineOrderHelper.IsViatorOrder(order)
										&& !OnlineOrderHelper.IsGetYourGuideOrder(order)
										&& order.OrderStatus != SalesOrderOrderStatus.Closed;
		}

		/// <summary>
		/// Online group orders and Closed orders cannot be confirmed; every other status can.
		/// </summary>
		private bool CanConfirm(SalesOrderSO order)
		{
			return order.OrderStatus != SalesOrderOrderStatus.Closed
				&& !OnlineOrderHelper.IsOnlineGroupOrder(order);
		}

		private bool IsFromDifferentAdministration(SalesOrderSO order)
		{
			return order.AccountId != _globalState.CompanyId;
		}

		/// <summary>
		/// Returns a reason key when the order may not be selected, or null when it may. The checks
		/// run in order and the first match wins, so a cancelled ShopInShop order reports
		/// OnlineOrder_Cancelled.
		/// </summary>
		private string CanSelect(SalesOrderSO order)
		{
			if (order.OrderStatus == SalesOrderOrderStatus.Cancelled)
			{
				return "OnlineOrder_Cancelled";
			}

			if (order.ResellerId.HasValue && !order.VoucherType.HasValue)
			{
				return "OnlineOrder_InvalidType";
			}

			// A null VoucherType counts as not OnlineGroup here, because a lifted comparison of
			// null with a value is unequal. So an order with no reseller id, no voucher type and
			// ResellerType None gets OnlineOrder_None.
			if (order.VoucherType != VoucherTypes.OnlineGroup
			  && order.ResellerType == ResellerTypes.ShopInShop)
			{
				return "OnlineOrder_ShopInShop";
			}

			if (order.VoucherType != VoucherTypes.OnlineGroup
			  && order.ResellerType == ResellerTypes.None)
			{
				return "OnlineOrder_None";
			}

			if (OnlineOrderHelper.IsOnlineGroupOrder(order) && IsFromDifferentAdministration(order))
			{
				return "OnlineOrder_OnlineGroupDifferentAdministration";
			}

			if (order.ResellerType == ResellerTypes.KAS && IsFromDifferentAdministration(order))
			{
				return "OnlineOrder_KASFromDifferentAdministration";
			}

			return null;
		}

		/// <summary>
		/// TotalPaidAmount is summed from the edited lines. For a prepayment it uses unit
		/// commission times quantity, with a missing commission counted as zero; otherwise it uses
		/// unit amount times quantity. Example: prepayment lines (2.50 × 4) and (no commission × 1)
		/// give 10.00, while a non-prepayment line of 12.00 × 3 gives 36.00. Without a logged-in
		/// user, the user name and changed-by id are null.
		/// </summary>
		private SalesOrderUpdateLineQuantitiesRequest MapUpdate(OnlineOrder order)
		{
			return new SalesOrderUpdateLineQuantitiesRequest
			{
				TotalPaidAmount = order.IsPrepayment
					? order.OrderLines.Sum(l => l.UnitCommission.GetValueOrDefault() * l.Qty)
					: order.OrderLines.Sum(l => l.UnitAmount * l.Qty),
				ChangedById = (int?)_globalState.LoggedUser?.Number,
				SalesOrderId = order.SalesOrderId,
				UserName = _globalState.LoggedUser?.Name,
				Lines = order.OrderLines.Select(l => new SalesOrderUpdateLineQuantitiesRequestLine
				{
					Qty = l.Qty,
					Attributes = l.Attributes,
					OrderLine = l.OrderLine
				}).ToList(),
			};
		}

		/// <summary>
		/// Copies the service order field by field into an OnlineOrder, and null input gives null.
		/// The line list, each line's barcode list and Product, and the attribute list are
		/// dereferenced directly, so if any is missing the mapping throws and the calling method
		/// logs it and returns null.
		/// </summary>
		private OnlineOrder MapOrder(SalesOrderSO salesOrderSO)
		{
			if (salesOrderSO == null) return null;

			// IsPrepayment is the inverse of the fully-paid check, and MapUpdate later uses it to
			// choose commission or unit amount when totalling. TimeSlotStart and IsOpenTicket fall
			// back to null and false when a line has no timeslot.
			OnlineOrder onlineOrder = new OnlineOrder
			{
				CompanyId = salesOrderSO.AccountId,
				Cancelled = salesOrderSO.Cancelled,
				CancelledDate = salesOrderSO.CancelledDate,
				CustomerAddress = salesOrderSO.CustomerAddress,
				CustomerEmail = salesOrderSO.CustomerEmail,
				CustomerMobileNumber = salesOrderSO.CustomerMobileNumber,
				CustomerName = salesOrderSO.CustomerName,
				InvoiceStatus = salesOrderSO.InvoiceStatus,
				OpenAmount = salesOrderSO.OpenAmount,
				OrderDate = salesOrderSO.OrderDate,
				OrderNumber = salesOrderSO.OrderNumber,
				OrderReference = salesOrderSO.OrderReference,
				OrderStatus = salesOrderSO.OrderStatus,
				Remark = salesOrderSO.Remark,
				ResellerId = salesOrderSO.ResellerId,
				ResellerName = salesOrderSO.ResellerName,
				SalesOrderId = salesOrderSO.SalesOrderId,
				IsPrepayment = !OnlineOrderHelper.IsFullyPaidOrder(salesOrderSO),
				OrderLines = salesOrderSO.SalesOrderLines.ConvertAll(salesOrderSOSalesOrderLine => new OnlineOrderLine
				{
					ItemId = salesOrderSOSalesOrderLine.ProductId,
					InvoiceStatus = salesOrderSOSalesOrderLine.InvoiceStatus,
					LineAmount = salesOrderSOSalesOrderLine.LineAmount,
					LineDescription = salesOrderSOSalesOrderLine.LineDescription,
					LineDiscount = salesOrderSOSalesOrderLine.LineDiscount,
					LineStatus = salesOrderSOSalesOrderLine.LineStatus,
					LineSubDescription = salesOrderSOSalesOrderLine.LineSubDescription,
					LineVat = salesOrderSOSalesOrderLine.LineVat,
					OrderLine = salesOrderSOSalesOrderLine.OrderLine,
					PackageDescription = salesOrderSOSalesOrderLine.PackageDescription,
					PackageId = salesOrderSOSalesOrderLine.PackageId,
					PackageUniqueId = salesOrderSOSalesOrderLine.PackageUniqueId,
					PickupLocationDescription = salesOrderSOSalesOrderLine.PickupLocationDescription,
					PickupLocationId = salesOrderSOSalesOrderLine.PickupLocationId,
					Qty = salesOrderSOSalesOrderLine.Qty,
					Remark = salesOrderSOSalesOrderLine.Remark,
					SalesInvoiceId = salesOrderSOSalesOrderLine.SalesInvoiceId,
					SalesOrderId = salesOrderSOSalesOrderLine.SalesOrderId,
					TicketBarcodes = salesOrderSOSalesOrderLine.TicketBarcodes.Select(b => b.TicketBarcode1).ToList(),
					TicketCategoryId = salesOrderSOSalesOrderLine.TicketCategoryId,
					TimeSlotId = salesOrderSOSalesOrderLine.TimeSlotId,
					TimeSlotStart = salesOrderSOSalesOrderLine.Timeslot?.StartTime,
					UnitAmount = salesOrderSOSalesOrderLine.UnitAmount,
					UnitCommission = salesOrderSOSalesOrderLine.UnitCommission,
					UnitDiscount = salesOrderSOSalesOrderLine.UnitDiscount,
					UnitVat = salesOrderSOSalesOrderLine.UnitVat,
					Attributes = salesOrderSOSalesOrderLine.Attributes,
					ExtraFields = salesOrderSOSalesOrderLine.ExtraFields,
					ItemNumber = salesOrderSOSalesOrderLine.ProductId,
					ValidTimeInMinutes = salesOrderSOSalesOrderLine.Product.ValidTimeInMinutes,
					VatPercentage = salesOrderSOSalesOrderLine.VatPercentage,
					PrintTicketInfo = salesOrderSOSalesOrderLine.Product.PrintTicketInfo,
					IsOpenTicket = salesOrderSOSalesOrderLine.Timeslot?.IsForOpenTicket ?? false
				}),
				TotalDiscount = salesOrderSO.TotalDiscount,
				TotalItems = salesOrderSO.TotalItems,
				TotalOrderAmount = salesOrderSO.TotalOrderAmount,
				TotalPaidAmount = salesOrderSO.TotalPaidAmount,
				TotalVatAmount = salesOrderSO.TotalVatAmount,
				OrderBarcode = salesOrderSO.OrderBarcode,
				Attributes = salesOrderSO.Attributes,
				ReservationBookingId = salesOrderSO.ReservationBookingId,
				SalesOrderAttributes = salesOrderSO.SalesOrderAttributes.ConvertAll(salesOrderSOSalesOrderAttribute => new OnlineOrderAttribute
				{
					SalesOrderId = salesOrderSOSalesOrderAttribute.SalesOrderId,
					Name = salesOrderSOSalesOrderAttribute.Name,
					Value = salesOrderSOSalesOrderAttribute.Value,
					DisplayName = salesOrderSOSalesOrderAttribute.DisplayName
				}),
				Data = salesOrderSO.Serialize()
			};

			// The three permissions are first computed independently from the raw order.
			onlineOrder.CanUpdate = CanUpdate(salesOrderSO);
			onlineOrder.CanRebook = CanRebook(salesOrderSO);
			onlineOrder.CanConfirm = CanConfirm(salesOrderSO);

			// The reason key is stored on the order next to the flag, and null means selectable.
			string canSelectReason = CanSelect(salesOrderSO);
			onlineOrder.CanSelect = canSelectReason == null;
			onlineOrder.CannotSelectReason = canSelectReason;

			// An unselectable order loses every other permission, so a cancelled order that passes
			// CanRebook still ends with CanRebook false. This override must stay after the three
			// assignments above, or they would overwrite it.
			if (!onlineOrder.CanSelect)
			{
				onlineOrder.CanConfirm = onlineOrder.CanRebook = onlineOrder.CanUpdate = false;
			}
			return onlineOrder;
		}
	}
}
