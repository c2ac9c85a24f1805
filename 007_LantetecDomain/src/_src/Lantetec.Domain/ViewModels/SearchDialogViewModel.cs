/*
 * Fixes the generic search dialog's result type to object. Callers can then pass any search
 * function that returns an untyped list, along with optional display mappings, an extra button and
 * a start-up search flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;
using Alvono.Forms.Models;
using Alvono.Forms.Interfaces;

namespace Lantetec.Domain.ViewModels
{
	public class SearchDialogViewModel : SearchDialogViewModelBase<object>
	{
		/// <summary>
		/// Adds no behaviour of its own: every argument, defaults included, goes unchanged to
		/// SearchDialogViewModelBase.
		/// </summary>
		public SearchDialogViewModel(
			Func<string, Task<IList<object>>> searchFunctionAsync, 
			ILocalizer localizer, 
            ILogService logService,
			IMainThreadService mainThreadService,
			Func<object, string> displayTextMapping = null,
			Func<object, string> displayNumberMapping = null, 
			string buttonText = null, 
			Func<object> buttonFunction = null,
			bool callSearchOnStart = false) 
			: base(searchFunctionAsync, localizer, logService, mainThreadService, displayTextMapping, displayNumberMapping, buttonText, buttonFunction, callSearchOnStart)
		{
        }
    }
}
