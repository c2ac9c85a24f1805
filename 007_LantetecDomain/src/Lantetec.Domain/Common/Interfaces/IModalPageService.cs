/*
 * Opens modal dialogs for online orders, timeslots, quantity choices, table selection,
 * authentication, free search, barcode input, cash specifications and cash count entry. Each Show
 * method returns a task of that dialog's view model type, and GetCashcountEnter returns a
 * BalanceSummary. Many parameters are optional with null, false or 0 defaults, so the plain call
 * uses each dialog's default setup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Alvono.Base.Common.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Models;
using Lantetec.Domain.Models.Cashcount;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.ViewModels;
using Lantetec.Domain.ViewModels.Dialogs;
using Xamarin.Forms;

namespace Lantetec.Domain.Interfaces
{
    public interface IModalPageService
    {
        Task<OnlineOrderDetailViewModel> ShowOnlineOrderDetail(OnlineOrder onlineOrder);

        Task<SaleTimeslotViewModel> ShowSaleTimeslotDialogPage(DateTime dateTime, long itemNumber, string itemName, bool onlyOneDay = false, bool useUpdater = true, int? packageTimeSlotGroupId = null, int? timeslotIdToMatchPackageGroup = null);

        Task<SelectOnlineOrderViewModel> ShowSearchOnlineOrder(List<OnlineOrder> orders = null, string searchTerm = null);

        /// <summary>
        /// maxCount defaults to 0 here and in ShowSelectQuantityMealsDialogPage.
        /// </summary>
        Task<SelectQuantityViewModel> ShowSelectOrderLinesQuantityDialogPage(List<QuantityItem> items, string name, int maxCount = 0);
        Task<SelectQuantityViewModel> ShowSelectQuantityMealsDialogPage(List<QuantityItem> items, string name, int maxCount = 0);

        Task<TableSelectorDialogViewModel> ShowTableSelectorDialog(bool forRestore, bool allowMerge, Guid currentSaleGuid);

        Task<AuthDialogViewModel> ShowAuthDialogPage(bool checkUserIsLoggedIn = false);

        /// <summary>
        /// Generic search dialog. searchFunctionAsync maps the typed text to a task of results, and
        /// the optional mappings turn each result into its display text and number.
        /// callSearchOnStart defaults to false.
        /// </summary>
        Task<SearchDialogViewModel> ShowSearchDialogPage<T>(Func<string, Task<IList<T>>> searchFunctionAsync, Func<T, string> displayTextMapping = null,
            Func<T, string> displayNumberMapping = null, string title = null, bool callSearchOnStart = false);

        Task<BarcodeInputDialogViewModel> ShowBarcodeInputDialog();

        Task<QuantityItemsViewModel> ShowSpecificationEur();
        Task<QuantityItemsViewModel> ShowSpecificationCurrency();
        Task<QuantityItemsViewModel> ShowQuantityItems(List<QuantityItem> items, string title = null, bool showTotal = false, View leftPanelView = null);

        /// <summary>
        /// Show dialog to enter opening amount, combiner of cashcount entry and enforce entry.
        /// </summary>
        Task<BalanceSummary> GetCashcountEnter(bool forceSimpleInput = false, string title = null, string subtitle = null, BalanceSummary defaultValues = null);
    }
}
