/*
 * Backs a dialog that collects a list of item form fields and shows their price totals.
 * InitializeAsync attaches a price-refresh callback to each field, then replaces Items with a copy
 * sorted by Order. The price texts are recomputed on every read from Items and Price. IsValid
 * combines the check of every field with the base check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.ViewModels
{
	public class ItemFormFieldsDialogViewModel : InputDialogViewModel<List<InputItemFormField>>
	{
		/// <summary>
		/// Items must not be null, because the price getters, InitializeAsync and IsValid all
		/// enumerate it.
		/// </summary>
		private IList<InputItemFormField> items = new List<InputItemFormField>();
		private decimal? price;
		private string dateFormat;
		private string timeFormat;

		public ItemFormFieldsDialogViewModel(ILocalizer localizer) : base(localizer)
		{
			DateFormat = "dd-MM-yyyy";
			TimeFormat = GlobalConstants.TimeFormat;
		}

		public IList<InputItemFormField> Items
		{
			get => items;
			set
			{
				// object.Equals on lists compares references, so the notifications are raised only
				// when a different list instance is assigned.
				if (object.Equals(Items, value))
				{
					return;
				}

				items = value;
				RaisePropertyChanged("HasPriceTypeField");
				RaisePropertyChanged("SelectedPriceText");
				RaisePropertyChanged("TotalPriceText");
				RaisePropertyChanged("Items");
			}
		}

		public decimal? Price
		{
			get => price;
			set
			{
				if (Price == value)
				{
					return;
				}

				price = value;
				RaisePropertyChanged("PriceText");
				RaisePropertyChanged("TotalPriceText");
				RaisePropertyChanged("Price");
			}
		}

		public string PriceText => GlobalConstants.FormatCurrencyString(Price.GetValueOrDefault(), 2);

		public bool HasPriceTypeField => Items.Any(x => x.Options.Any(a => a.Price.HasValue));

		public string SelectedPriceText => GlobalConstants.FormatCurrencyString(Items.Sum(x => x.SelectedPrice), 2);

		/// <summary>
		/// Sums each field's SelectedPrice and adds Price, counting a null Price as 0. For selected
		/// prices 5 and 3 and a Price of 2, the result is 10, formatted with two decimals.
		/// </summary>
		public string TotalPriceText => GlobalConstants.FormatCurrencyString(Items.Sum(x => x.SelectedPrice) + Price.GetValueOrDefault(), 2);

		public string DateFormat
		{
			get => dateFormat;
			set
			{
				if (string.Equals(dateFormat, value, StringComparison.Ordinal))
				{
					return;
				}

				dateFormat = value;
				RaisePropertyChanged("DateFormat");
			}
		}

		public string TimeFormat
		{
			get => timeFormat;
			set
			{
				if (string.Equals(timeFormat, value, StringComparison.Ordinal))
				{
					return;
				}

				timeFormat = value;
				RaisePropertyChanged("TimeFormat");
			}
		}

		public override Task InitializeAsync()
		{
			foreach (var item in Items)
			{
				// The callback lets a field's own price change refresh both derived texts. The
				// sorted list below holds the same field objects, so the callbacks stay attached.
				item.SetRefreshPriceAction(() =>
				{
					RaisePropertyChanged("SelectedPriceText");
					RaisePropertyChanged("TotalPriceText");
				});
			}

			// Assigning a new list instance makes the setter raise its notifications. OrderBy is
			// stable, so fields with equal Order keep their earlier relative order.
			Items = new List<InputItemFormField>(Items.OrderBy(x => x.Order));

			return Task.CompletedTask;
		}

		protected override bool IsValid()
		{
			bool result = true;

			foreach (var item in Items)
			{
				// The non-short-circuit &= runs Validate on every field even after one fails, and
				// the final & always evaluates base.IsValid.
				result &= item.Validate();
			}

			return result & base.IsValid();
		}
	}
}
