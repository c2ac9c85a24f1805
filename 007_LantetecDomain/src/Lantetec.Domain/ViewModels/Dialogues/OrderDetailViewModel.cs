/*
 * Loads and exposes the detail of one POS order, identified by the Guid given to the constructor.
 * The constructor wraps BosApiService.GetOrder in LoadOrderDetailCommand, and InitializeAsync
 * fires that command before delegating to the base.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Services;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.ViewModels
{
	public class OrderDetailViewModel : InputDialogViewModel<PosOrderDetail>
	{
		private PosOrderDetail _order;

		private ICommand _loadOrderDetailCommand;
		public OrderDetailViewModel(Guid guid, BosApiService bosApiService, CommandFactory commandFactory, ILocalizer localizer, ILogService logService) : base(localizer)
		{
			// Exceptions are logged and swallowed, leaving Order at its previous value, which is
			// null before the first successful load.
			LoadOrderDetailCommand = commandFactory.CreateCommand<OrderDetailViewModel>("LoadOrderDetail", async () =>
			{
				try
				{
					var order = await bosApiService.GetOrder(guid);
					Order = order;
				}
				catch (Exception ex)
				{
					logService.Exception<OrderDetailViewModel>(ex);
				}
			});

		}


		public PosOrderDetail Order
		{
			get => _order;
			private set
			{
				if (Equals(_order, value))
				{
					return;
				}

				_order = value;
				RaisePropertyChanged(nameof(Order));
			}
		}
		public ICommand LoadOrderDetailCommand
		{
			get => _loadOrderDetailCommand;
			private set
			{
				if (Equals(_loadOrderDetailCommand, value))
				{
					return;
				}

				_loadOrderDetailCommand = value;
				RaisePropertyChanged(nameof(LoadOrderDetailCommand));
			}
		}
		public override Task InitializeAsync()
		{
			// ICommand.Execute returns void, so the load is not awaited. The order reaches the
			// view later through the Order change notification.
			LoadOrderDetailCommand.Execute(null);
			return base.InitializeAsync();
		}

	}
}
