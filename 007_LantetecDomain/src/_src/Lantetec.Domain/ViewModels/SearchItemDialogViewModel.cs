/*
 * Searches the item repository by name or number and shows each match by its Name and Number. The
 * base is built with no search function. The constructor then installs Search, so no search can
 * run before the repository is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Xamarin.Forms;
using Alvono.SaleModel;
using Alvono.Forms.Interfaces;

namespace Lantetec.Domain.ViewModels
{
	public class SearchItemDialogViewModel : SearchDialogViewModel
	{
		private IItemRepository _itemRepository;

        public SearchItemDialogViewModel(IItemRepository itemRepository, ILocalizer localizer, ILogService logService, IMainThreadService mainThreadService) : 
            base(null, localizer, logService, mainThreadService, o => (o as SaleItem).Name, o => (o as SaleItem).Number.ToString())
		{
			_itemRepository = itemRepository;
			SearchFunctionAsync = Search;
		}

		/// <summary>
		/// Ignores searchText and reads the SearchText property instead; the base always passes
		/// SearchText, so both hold the same value. The query runs synchronously and is wrapped in
		/// a completed task. A null repository yields a null list, and errors are logged and
		/// rethrown to the base's handler.
		/// </summary>
		public Task<IList<object>> Search(string searchText)
		{
            try
            {
                return Task.FromResult<IList<object>>(_itemRepository?.SearchByNameOrNumberWithIncludes(SearchText).Select(i => (object)i?.ToDomain()).ToList());
            }
            catch (Exception ex)
            {
                _logService.Exception<SearchItemDialogViewModel>(ex, false, "Search");
                throw;
            }
        }
    }
}
