/*
 * Backs the detail dialog of an online order and offers two edits: changing line quantities and
 * moving a timeslot line to another slot. Each edit opens a modal picker and writes the change
 * through IOnlineOrderService. It then replaces OnlineOrder with a reloaded copy and sets OkText
 * from CanConfirm. A failed service call or any exception ends in a localized ValidationMessage,
 * and exceptions are logged first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Common.Enums;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.ViewModels.Dialogs;

namespace Lantetec.Domain.ViewModels
{
	public class OnlineOrderDetailViewModel : InputDialogViewModel<OnlineOrder>
	{
		private readonly ILogService _logService;
		private readonly IDialogService _dialogService;
		private readonly IModalPageService _modalPageService;

		private readonly IOnlineOrderService _onlineOrderService;
		
		private OnlineOrder item;
		public OnlineOrderDetailViewModel(ILogService logService, IDialogService dialogService, ILocalizer localizer, IModalPageService modalPageService,IOnlineOrderService onlineOrderService, CommandFactory commandFactory) : base(localizer)
		{
			_logService = logService;
			_dialogService = dialogService;
			_modalPageService = modalPageService;
			_onlineOrderService = onlineOrderService;

			EditQtyOnlineOrderActionCommand = commandFactory.CreateCommand<OnlineOrderDetailViewModel>("EditQty", async () => await EditQtyOnlineOrderAsync());
			RebookOnlineOrderActionCommand = commandFactory.CreateCommand<OnlineOrderDetailViewModel>("Rebook", async () => await RebookOnlineOrderAsync()); 
			
		}

		public OnlineOrder OnlineOrder
		{
			get => item;
			set
			{
				if(Equals(item, value))
				{
					return;
				}
				item = value;
				RaisePropertyChanged(nameof(OnlineOrder));
			}
		}


		public ICommand EditQtyOnlineOrderActionCommand { get; }

		public ICommand RebookOnlineOrderActionCommand { get; }

		private async Task EditQtyOnlineOrderAsync()
		{
			try
			{
				// Each order line becomes a QuantityItem keyed by its OrderLine number. That key
				// is how the edited quantities are matched back to their lines below.
				var itemQuantities = OnlineOrder.OrderLines.Select(c => new QuantityItem
				{
					QuantityId = c.OrderLine,
					Name = $"{c.LineDescription} {c.LineSubDescription}",
					Quantity = c.Qty
				}).ToList();

				var dialog = await _modalPageService.ShowSelectOrderLinesQuantityDialogPage(itemQuantities, _localizer.Translate("OrderLinesQtySelection"));

				if (dialog.DialogResultSuccess)
				{
					if(dialog.Items != null)
					{
						foreach (var item in dialog.Items)
						{
							// Returned items with no matching line are skipped. Matching lines
							// take the new quantity through Convert.ToInt32.
							var orderLine = OnlineOrder.OrderLines.FirstOrDefault(c => c.OrderLine == item.QuantityId);
							if(orderLine != null)
							{
								orderLine.Qty = Convert.ToInt32(item.Quantity);
							}
						}
					}

					// If the update fails, the edited quantities stay on the local lines and no
					// reload happens.
					if (!await _onlineOrderService.Update(OnlineOrder))
					{
						ValidationMessage = _localizer.Translate("OnlineOrderUpdateFailed");
						return;
					}

					OnlineOrder = await _onlineOrderService.Reload(OnlineOrder);

					// A reloaded order that can still be confirmed gets "Confirm" as its OK text,
					// otherwise "Reprint".
					OkText = OnlineOrder.CanConfirm ? "Confirm" : "Reprint";
				}
			}
			catch (Exception ex)
			{
				_logService.Exception<OnlineOrderDetailViewModel>(ex, false, nameof(EditQtyOnlineOrderAsync));
				ValidationMessage = _localizer.Translate("OnlineOrderUpdateFailed");
			}
		}

		public async Task RebookOnlineOrderAsync()
		{
			try
			{
				// Only lines with both a start and an id are offered, since both values are read
				// with .Value further down.
				var lines = OnlineOrder.OrderLines.Where(c => c.TimeSlotStart.HasValue && c.TimeSlotId.HasValue);

				if (!lines.Any())
				{
					ValidationMessage = _localizer.Translate("ThereIsNotTimeslot");
					return;
				}

				var dlgResult = await _dialogService.Select(lines.ToList(), c => {

					// Open tickets show the start date as d.M.yyyy followed by "Open". Other lines
					// use FormatTimeEx with localized words for today and tomorrow. A label reads
					// like "2 x <date> - description", with the sub-description on the next line.
					var date = c.IsOpenTicket ? $"{c.TimeSlotStart.Value:d.M.yyyy} Open" : GlobalConstants.FormatTimeEx(c.TimeSlotStart.Value, _localizer.Translate("Today"), _localizer.Translate("Tomorrow"), "dd-MM-yyyy", "HH:mm");
					return $"{c.Qty} x {date} - {c.LineDescription}{Environment.NewLine}{c.LineSubDescription}";
				});

				if (dlgResult.Success)
				{
					var line = dlgResult.Value;
					// The timeslot picker opens on the chosen line's date and receives the line's
					// current TimeSlotId for matching.
					var dialog = await _modalPageService.ShowSaleTimeslotDialogPage(line.TimeSlotStart.Value.Date, line.ItemNumber, line.LineDescription, timeslotIdToMatchPackageGroup: line.TimeSlotId);

					if (dialog.DialogResultSuccess)
					{
						var selectedTimeslot = dialog.Result;
						if (selectedTimeslot == null)
						{
							await _dialogService.MessageTranslated("TimeslotNoneSelected");
							return;
						}

						// The request carries the old and new timeslot ids and starts and the
						// line's quantity. A missing ReservationBookingId is sent as 0, and a
						// false result stops before the reload.
						if (!await _onlineOrderService.Rebook(OnlineOrder, new OnlineOrderRebooking
						{
							ItemId = dlgResult.Value.ItemId,
							NewTimeslotId = selectedTimeslot.TimeslotId,
							Qty = line.Qty,

							BookingId = OnlineOrder.ReservationBookingId.GetValueOrDefault(),
							Description = "",
							NewTimeslotStart = selectedTimeslot.Start,
							OldTimeslotId = line.TimeSlotId.Value,
							OldTimeslotStart = line.TimeSlotStart.Value
						}))
						{
							ValidationMessage = _localizer.Translate("OnlineOrderRebookFailed");
							return;
						}

						OnlineOrder = await _onlineOrderService.Reload(OnlineOrder);

						OkText = OnlineOrder.CanConfirm ? "Confirm" : "Reprint";
					}
				}
			}
			catch (Exception ex)
			{
				_logService.Exception<OnlineOrderDetailViewModel>(ex, false, nameof(RebookOnlineOrderAsync));
				ValidationMessage = _localizer.Translate("OnlineOrderRebookFailed");
			}
		}
	}
}
