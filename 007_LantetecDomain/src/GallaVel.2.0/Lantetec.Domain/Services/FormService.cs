/*
 * Builds modal form dialogs, shows them through the navigation service, and reads the entered
 * values back. Most methods follow one pattern: build an ItemFormFieldsDialogViewModel, await
 * ShowFormFieldItemsDialogPage, and return null when DialogResultSuccess is false. The fixed-form
 * methods read results by list position, so the order in which fields are added decides which
 * value is parsed as what. The schema-based methods build fields from ItemFormField definitions,
 * some loaded from the repository. They log exceptions and return null instead of throwing.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.ViewModels;
using Lantetec.Domain.ViewModels.Dialogs;

namespace Lantetec.Domain.Services
{
    public class FormService
    {
        private readonly ILocalizer _localizer;
        private readonly ILogService _logService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Used only by ShowItemFormSchemaDialog.
        /// </summary>
        private readonly IItemFormSchemaRepository _itemFormFieldRepository;

        public FormService(ILocalizer localizer,
                           ILogService logService,
                           INavigationService navigationService,
                           IItemFormSchemaRepository itemFormSchemaRepository)
        {
            _localizer = localizer;
            _logService = logService;
            _navigationService = navigationService;
            _itemFormFieldRepository = itemFormSchemaRepository;
        }

        /// <summary>
        /// Single entry point for these modal forms; the returned view model carries both the
        /// success flag and the edited Items.
        /// </summary>
        public Task<ItemFormFieldsDialogViewModel> ShowFormFieldItemsDialogPage(ItemFormFieldsDialogViewModel itemFormFieldsDialogViewModel)
        {
            return _navigationService.ShowModalPage(itemFormFieldsDialogViewModel);
        }

        public async Task<OfflineTransactionData> GetOfflineTransactionData()
        {
            var vm = new ItemFormFieldsDialogViewModel(_localizer)
            {
                DialogTitle = _localizer.Translate("OfflineTransaction"),
                TimeFormat = "HH:mm"
            };

            // The results are read back as Items[0..2], so these three lines must keep this order.
            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Number, _localizer.Translate("OfflineTransactionId"), 1, false, false, ItemFormFieldOptionDisplayEnum.Toggle));
            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Date, _localizer.Translate("Date"), 2, false, false, ItemFormFieldOptionDisplayEnum.Toggle));
            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Time, _localizer.Translate("Time"), 3, false, false, ItemFormFieldOptionDisplayEnum.Toggle));

            var result = await ShowFormFieldItemsDialogPage(vm);

            if (!result.DialogResultSuccess)
            {
                return null;
            }

            // int.Parse throws on empty or non-numeric text, and no try/catch surrounds it, so
            // such input surfaces as an exception to the caller.
            var id = int.Parse(result.Items[0].Value);
            // Both parses use the invariant culture, so the value text must be in that format
            // whatever the device culture is.
            var date = DateTime.Parse(result.Items[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            var time = TimeSpan.Parse(result.Items[2].Value, System.Globalization.CultureInfo.InvariantCulture);

            // The day comes from the date field and the clock time from the time field. For
            // example, a date at midnight plus a time of 14:30 gives that day at 14:30:00. Any
            // time part of the date value, and any day part of the TimeSpan, is dropped.
            return new OfflineTransactionData
            {
                Id = id,
                Created = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds)
            };
        }

        public async Task<PosTicketInvoicePayment> GetInvoicePaymentData()
        {
            var vm = new ItemFormFieldsDialogViewModel(_localizer)
            {
                DialogTitle = _localizer.Translate("InvoicePayment")
            };

            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Text, _localizer.Translate("InvoiceNumber"), 1, false, false, ItemFormFieldOptionDisplayEnum.Toggle));
            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Currency, _localizer.Translate("Amount"), 2, false, false, ItemFormFieldOptionDisplayEnum.Toggle));
            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Text, _localizer.Translate("Remark"), 3, true));

            var result = await ShowFormFieldItemsDialogPage(vm);

            if (!result.DialogResultSuccess)
            {
                return null;
            }

            var invoicenumber = result.Items[0].Value;
            // The amount is read through ParseDecimal and its Value is taken without a prior
            // check.
            var amount = result.Items[1].Value.ParseDecimal().Value;
            var remark = result.Items[2].Value;

            return new PosTicketInvoicePayment(invoicenumber, amount, remark);
        }

        /// <summary>
        /// Title and labels are fixed English text, not localized. Returns null on cancel,
        /// otherwise the action text and parameter text as a tuple.
        /// </summary>
        public async Task<Tuple<string, string>> GetAction()
        {
            var vm = new ItemFormFieldsDialogViewModel(_localizer)
            {
                DialogTitle = "Run action"
            };

            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Text, "Action", 1));
            vm.Items.Add(new InputItemFormField(_localizer, FormFieldType.Text, "Parameter", 2, true));

            var result = await ShowFormFieldItemsDialogPage(vm);

            if (!result.DialogResultSuccess)
            {
                return null;
            }

            var action = result.Items[0].Value;
            var parameter = result.Items[1].Value;

            return Tuple.Create(action, parameter);
        }

        /// <summary>
        /// Turns each ItemFormField into an input field, optionally showing the sale item price,
        /// and returns the edited fields. Cancel and any exception both return null, so callers
        /// cannot tell them apart.
        /// </summary>
        public async Task<IList<InputItemFormField>> GetItemFormFields(IEnumerable<ItemFormField> fields, string title = null, SaleItemPrice price = null)
        {
            try
            {
                var vm = new ItemFormFieldsDialogViewModel(_localizer)
                {
                    DialogTitle = title ?? _localizer.Translate("ItemFormFields"),
                    Items = fields.Select((c) => new InputItemFormField(c, _localizer)).ToList(),
                    Price = price?.Price
                };

                var result = await ShowFormFieldItemsDialogPage(vm);

                if (!result.DialogResultSuccess)
                {
                    return null;
                }

                return result.Items;
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
                return null;
            }
        }
        /// <summary>
        /// Keys are field titles. ToDictionary throws on duplicate or null titles, and this happens
        /// outside GetItemFormFields' try block, so the exception reaches the caller.
        /// </summary>
        public async Task<Dictionary<string, string>> GetItemFormFieldsAsDictionary(IEnumerable<ItemFormField> fields, string title = null)
        {
            var items = await GetItemFormFields(fields, title);

            if (items == null)
            {
                return null;
            }

            return items.ToDictionary(i => i.Title, i => i.Value);
        }

        /// <summary>
        /// Not async: the try block covers only building the view model and starting the modal, not
        /// failures that happen later inside the returned task.
        /// </summary>
        public Task<SaleItemVariantViewModel> ShowSaleItemVariantDialogPage(IList<SaleItemVariant> saleItemVariants, string itemName, Func<SaleItemVariant, decimal> getItemPriceFunc, int? maxAmount = null, bool useUpdater = true)
        {
            try
            {
                var vm = new SaleItemVariantViewModel(_localizer, _logService)
                {
                    DialogTitle = itemName,
                    MaxAmount = maxAmount
                };

                // Variants are added before SetPrices, so the price function is applied to a
                // filled collection.
                vm.SaleItemVariants.AddRange(saleItemVariants, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
                vm.SetPrices(getItemPriceFunc);

                return _navigationService.ShowModalPage(vm);
            }
            catch (Exception ex)
            {
                _logService.Exception<FormService>(ex, false, "ShowSaleItemVariantDialogPage", "");
                return null;
            }
        }

        /// <summary>
        /// When the schema is missing or has no fields, it returns a view model with
        /// DialogResultSuccess false and shows no dialog, so callers can treat this like a cancel.
        /// An exception returns null instead, so callers must handle both results.
        /// </summary>
        public async Task<ItemFormFieldsDialogViewModel> ShowItemFormSchemaDialog(long schemaId)
        {
            try
            {
                var schema = _itemFormFieldRepository.GetSchema(schemaId);

                if (schema == null || schema.ItemFormFields == null || schema.ItemFormFields.Count() == 0)
                {
                    return new ItemFormFieldsDialogViewModel(_localizer)
                    {
                        DialogResultSuccess = false,
                    };
                }

                var vm = new ItemFormFieldsDialogViewModel(_localizer)
                {
                    DialogTitle = _localizer.Translate("ItemFormFields"),
                    Items = schema.ItemFormFields.Select((c) => new InputItemFormField(c, _localizer)).ToList()
                };

                return await ShowFormFieldItemsDialogPage(vm);
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
                return null;
            }
        }
    }
}
