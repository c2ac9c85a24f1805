/*
 * Page navigation contract for Xamarin.Forms: page types are registered against view model types
 * with a routing view type and optional caching, and navigation goes by view model type with an
 * optional initializer for the instance. Modal pages complete with a view model of the requested
 * type, and a progress dialog is shown from plain arguments or a prepared popup view model and
 * later hidden.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Forms.Enums;
using Alvono.Forms.Localization;
using Xamarin.Forms;

namespace Alvono.Forms.Interfaces
{
    public interface INavigationService
    {
        void RegisterView<TView, TViewModel>(RoutingViewTypeEnum viewType, bool cacheView = false)
          where TView : Page
          where TViewModel : IViewModelBase;

        void RegisterInputView<TView, TViewModel>(RoutingViewTypeEnum viewType, bool cacheView = false)
          where TView : Page
          where TViewModel : IInputDialogViewModel;


        void RegisterView(Type view, Type viewModel, RoutingViewTypeEnum viewType, bool cacheView = false);

        /// <summary>
        /// Registers separate phone and tablet page types for one view model.
        /// </summary>
        void RegisterView<TPhoneView, TTabletView, TViewModel>(RoutingViewTypeEnum viewType, bool cacheView = false)
          where TPhoneView : Page
          where TTabletView : Page
          where TViewModel : IViewModelBase;

        Task NavigateAsync<TViewModel>(Action<TViewModel> init = null)
          where TViewModel : class, IViewModelBase;

        Task ResetNavigationStack();

        Task GoBackAsync();
        /// <summary>
        /// Takes an already built view model in place of an initializer action.
        /// </summary>
        Task<T> ShowModalPage<T>(T initialViewModel) where T : class, IInputDialogViewModel, IViewModelBase;

        Task<T> ShowModalPage<T>(Action<T> init = null)
          where T : class, IInputDialogViewModel, IViewModelBase;

        /// <summary>
        /// The optional button text and async command default to null.
        /// </summary>
        Task ShowProgressDialog(string title,
          string message,
          FontIconEnum fontIconEnum,
          ILocalizer localizer,
          bool pushAnimation,
          string buttonText = null,
          Func<Task> buttonCommand = null);

        Task ShowProgressDialog(bool pushAnimation, IMessagePopupDialogViewModel viewModel);

        Task HideProgressDialog();
        Task CloseCurrentModalPage();
        void ClearCache();
    }
}
