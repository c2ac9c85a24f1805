/*
 * Holds the state of one form-dialog field. The field is either free text or, when it has options,
 * a selection whose values Value joins into one string. It is built either from a stored
 * ItemFormField, taking that field's options and preselecting its defaults, or from a type, title
 * and order given directly. Select changes the selection, raises change notifications and then
 * calls the price callback passed to SetRefreshPriceAction, so the owner can recompute a price.
 * Validate checks Value against the field type and sets a translated message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Localization;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>One field of a form dialog (item form schemas, offline transaction, invoice, cash count): its typed text and chosen options.</summary>
    public class InputItemFormField : BindableBase
    {
        private readonly ILocalizer _localizer;
        private string _value;
        private string _validationMessage;
        private Action _refreshPrice;

        public InputItemFormField(ItemFormField field, ILocalizer localizer)
            : this(localizer, field.Type, field.Key, field.Order, field.IsOptional, field.Multiselect, field.DisplayType)
        {
            SchemaId = (int?)field.SchemaId;
            // A null option list becomes empty, so Value falls back to the typed text.
            Options = field.Options ?? new List<ItemFormFieldOption>();
            // Every option marked IsDefault starts selected, even when the field is not
            // multiselect.
            SelectedOptions = Options.Where(o => o.IsDefault).ToList();
        }

        public InputItemFormField(ILocalizer localizer, FormFieldType type, string title, int order, bool isOptional = false, bool multiselect = false,
            ItemFormFieldOptionDisplayEnum displayType = ItemFormFieldOptionDisplayEnum.Combo)
        {
            _localizer = localizer;
            Type = type;
            Title = title;
            Order = order;
            IsOptional = isOptional;
            Multiselect = multiselect;
            DisplayType = displayType;
        }

        public int? SchemaId { get; }
        public FormFieldType Type { get; }
        public string Title { get; }
        public int Order { get; }
        public bool IsOptional { get; }
        public bool Multiselect { get; }
        public ItemFormFieldOptionDisplayEnum DisplayType { get; }
        public List<ItemFormFieldOption> Options { get; } = new List<ItemFormFieldOption>();
        public List<ItemFormFieldOption> SelectedOptions { get; private set; } = new List<ItemFormFieldOption>();

        public string Value
        {
            // With options, typed text is ignored: options with values "A" and "B" selected give
            // "A, B", and no selection gives "", which Validate treats as blank.
            get => Options.Any() ? string.Join(", ", SelectedOptions.Select(o => o.Value)) : _value;
            set => SetProperty(ref _value, value);
        }

        public string ValidationMessage { get => _validationMessage; private set => SetProperty(ref _validationMessage, value); }

        public bool IsMultiSelect => Multiselect;
        public string MultiSelectValue => string.Join(", ", SelectedOptions.Select(o => o.Value));
        public ItemFormFieldOption SelectedOption => SelectedOptions.FirstOrDefault();
        /// <summary>
        /// An option without a price adds 0.
        /// </summary>
        public decimal SelectedPrice => SelectedOptions.Sum(o => o.Price ?? 0);

        public void Select(ItemFormFieldOption option)
        {
            // Multiselect appends the option, and Distinct drops a repeated pick. Single select
            // replaces the selection. No path here removes an option.
            SelectedOptions = Multiselect ? SelectedOptions.Append(option).Distinct().ToList() : new List<ItemFormFieldOption> { option };
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(SelectedPrice));
            // Called after the notifications, so the owner's refresh sees the new SelectedPrice.
            // It does nothing if no callback was set.
            _refreshPrice?.Invoke();
        }

        public void SetRefreshPriceAction(Action refreshPrice)
        {
            _refreshPrice = refreshPrice;
        }

        public bool Validate()
        {
            var value = Value;
            string error = null;
            if (string.IsNullOrWhiteSpace(value))
            {
                // A blank optional field passes. A blank required field fails with
                // FieldIsRequired.
                error = IsOptional ? null : _localizer.Translate("FieldIsRequired");
            }
            else if ((Type == FormFieldType.Number && !long.TryParse(value, out _))
                || ((Type == FormFieldType.Numeric || Type == FormFieldType.Currency || Type == FormFieldType.Price) && value.ParseDecimal() == null)
                || (Type == FormFieldType.Date && !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                || (Type == FormFieldType.Time && !TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out _)))
            {
                error = _localizer.Translate("InvalidValue");
            }
            // A passing check sets the message to null, which clears any earlier error.
            ValidationMessage = error;
            return error == null;
        }
    }
}
