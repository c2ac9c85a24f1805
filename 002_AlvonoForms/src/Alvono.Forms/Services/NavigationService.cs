/*
 * Maps view model types to page types in _views, creates and binds pages in CreatePage, and moves
 * them through the navigation of the current main page. NavigateAsync resolves the view model from
 * the dependency builder, applies the init callback, places the page as its registration asks,
 * then runs InitializeAsync. ShowModalPage instead initializes first and waits for the view model
 * to close itself. Progress popups are tracked separately in _progressPage, and each new one first
 * removes the previous one. Every method relies on Application.Current.MainPage being set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Forms.Dialogs;
using Alvono.Forms.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// View model first navigation: finds the page of a view model (registered, or by name: FooViewModel → FooPage),
    /// binds it and shows it as the application's main page, pushed, or modal. A modal page closes when its view model
    /// invokes <see cref="IInputDialogViewModel.NavigatedAction"/>; <see cref="ShowModalPage{T}(T)"/> then returns the view model.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly IDependencyBuilder _dependencyBuilder;
        /// <summary>
        /// Keyed by view model type, or by open generic definition for the select dialogs. Phone is
        /// used on phones and Other on every other idiom, and Cache marks pages kept for reuse.
        /// </summary>
        private readonly Dictionary<Type, (Type Phone, Type Other, RoutingViewTypeEnum ViewType, bool Cache)> _views = new Dictionary<Type, (Type, Type, RoutingViewTypeEnum, bool)>();
        /// <summary>
        /// Keyed by page type, so all view models registered to the same cached page type share one
        /// page instance.
        /// </summary>
        private readonly Dictionary<Type, Page> _cache = new Dictionary<Type, Page>();
        /// <summary>
        /// The popup shown by ShowProgressDialog, kept so HideProgressDialog can recognise it on
        /// the modal stack.
        /// </summary>
        private Page _progressPage;

        public NavigationService(IDependencyBuilder dependencyBuilder)
        {
            _dependencyBuilder = dependencyBuilder;
            // The built-in dialogs all open as modal pages. The select dialogs are registered
            // under their open generic types so CreatePage matches any closed
            // SelectDialogViewModel<T>.
            RegisterInputView<DetailPage, DetailViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterInputView<InputDialogPage, StringInputDialogViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterInputView<InputDialogPage, Int32InputDialogViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterInputView<InputDialogPage, DecimalInputDialogViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterInputView<MessageDialogPage, MessageDialogViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterInputView<MessageDialogOkPage, MessageDialogOkViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterInputView<MessagePopupDialogPage, MessagePopupDialogViewModel>(RoutingViewTypeEnum.PushModalAsync);
            RegisterView(typeof(SelectDialogPage), typeof(SelectDialogViewModel<>), RoutingViewTypeEnum.PushModalAsync);
            RegisterView(typeof(SelectTemplatedDialogPage), typeof(SelectTemplatedDialogViewModel<>), RoutingViewTypeEnum.PushModalAsync);
        }

        /// <summary>
        /// Resolved on each access, so it follows the main page after that page has been replaced.
        /// </summary>
        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        public void RegisterView<TView, TViewModel>(RoutingViewTypeEnum viewType, bool cacheView = false)
            where TView : Page where TViewModel : IViewModelBase
        {
            RegisterView(typeof(TView), typeof(TViewModel), viewType, cacheView);
        }

        public void RegisterInputView<TView, TViewModel>(RoutingViewTypeEnum viewType, bool cacheView = false)
            where TView : Page where TViewModel : IInputDialogViewModel
        {
            RegisterView(typeof(TView), typeof(TViewModel), viewType, cacheView);
        }

        public void RegisterView(Type view, Type viewModel, RoutingViewTypeEnum viewType, bool cacheView = false)
        {
            // A later registration for the same view model type overwrites the earlier one.
            _views[viewModel] = (view, view, viewType, cacheView);
        }

        public void RegisterView<TPhoneView, TTabletView, TViewModel>(RoutingViewTypeEnum viewType, bool cacheView = false)
            where TPhoneView : Page where TTabletView : Page where TViewModel : IViewModelBase
        {
            _views[typeof(TViewModel)] = (typeof(TPhoneView), typeof(TTabletView), viewType, cacheView);
        }

        public async Task NavigateAsync<TViewModel>(Action<TViewModel> init = null) where TViewModel : class, IViewModelBase
        {
            var viewModel = _dependencyBuilder.Resolve<TViewModel>();
            init?.Invoke(viewModel);
            var page = CreatePage(viewModel, out var viewType);
            // The main page's type decides placement. PushAsync and None push only onto a
            // NavigationPage, and Detail replaces the detail of a MasterDetailPage. Any other
            // case, such as PushAsync while the main page is not a NavigationPage, makes the page
            // the root of a new NavigationPage main page.
            switch (viewType)
            {
                case RoutingViewTypeEnum.PushModalAsync:
                    await Navigation.PushModalAsync(page);
                    break;
                case RoutingViewTypeEnum.PushAsync when Application.Current.MainPage is NavigationPage:
                case RoutingViewTypeEnum.None when Application.Current.MainPage is NavigationPage:
                    await Navigation.PushAsync(page);
                    break;
                case RoutingViewTypeEnum.Detail when Application.Current.MainPage is MasterDetailPage masterDetail:
                    masterDetail.Detail = new NavigationPage(page);
                    break;
                default:
                    Application.Current.MainPage = new NavigationPage(page);
                    break;
            }
            // as Xamarin's view-model-first navigation does: the page is on screen while its view model starts (the kiosk's
            // payment screen shows the total while the terminal works, then "Paid")
            await viewModel.InitializeAsync();
        }

        public Task ResetNavigationStack()
        {
            // The top page of the navigation stack, or the main page when the stack is empty,
            // gives up its view model, and a fresh page for it becomes the only page of a new
            // NavigationPage. A page without an IViewModelBase binding context leaves everything
            // unchanged, and InitializeAsync is not called again.
            var current = Navigation.NavigationStack.LastOrDefault() ?? Application.Current.MainPage;
            if (current?.BindingContext is IViewModelBase viewModel)
            {
                Application.Current.MainPage = new NavigationPage(CreatePage(viewModel, out _));
            }
            return Task.CompletedTask;
        }

        public Task GoBackAsync()
        {
            // Modal pages are closed before any pushed page is popped.
            return Navigation.ModalStack.Count > 0 ? Navigation.PopModalAsync() : Navigation.PopAsync();
        }

        public Task<T> ShowModalPage<T>(Action<T> init = null) where T : class, IInputDialogViewModel, IViewModelBase
        {
            var viewModel = _dependencyBuilder.Resolve<T>();
            init?.Invoke(viewModel);
            return ShowModalPage(viewModel);
        }

        public async Task<T> ShowModalPage<T>(T initialViewModel) where T : class, IInputDialogViewModel, IViewModelBase
        {
            var page = CreatePage(initialViewModel, out _);
            var closed = new TaskCompletionSource<T>();
            // The page pops itself only while it is the top modal page. If another modal has been
            // pushed above it, the page stays on the stack, though the task still completes.
            // TrySetResult makes repeated calls harmless.
            initialViewModel.NavigatedAction = async () =>
            {
                if (Navigation.ModalStack.LastOrDefault() == page)
                {
                    await Navigation.PopModalAsync();
                }
                closed.TrySetResult(initialViewModel);
            };
            // Unlike in NavigateAsync, the view model is initialized before the page is pushed, so
            // an exception here surfaces from this call before any page is shown.
            await initialViewModel.InitializeAsync();
            await Navigation.PushModalAsync(page);
            // Waits until NavigatedAction runs; if it never runs, this task never completes.
            return await closed.Task;
        }

        public Task ShowProgressDialog(string title, string message, FontIconEnum fontIconEnum, ILocalizer localizer, bool pushAnimation,
            string buttonText = null, Func<Task> buttonCommand = null)
        {
            return ShowProgressDialog(pushAnimation, new MessagePopupDialogViewModel(localizer)
            {
                DialogTitle = title,
                Message = message,
                Icon = fontIconEnum,
                ShowButton = buttonText != null,
                ButtonText = buttonText,
                ButtonCommand = buttonCommand == null ? null : new Command(async () => await buttonCommand()),
            });
        }

        public async Task ShowProgressDialog(bool pushAnimation, IMessagePopupDialogViewModel viewModel)
        {
            // Removes any previous popup first.
            await HideProgressDialog();
            _progressPage = new MessagePopupDialogPage { BindingContext = viewModel };
            await Navigation.PushModalAsync(_progressPage, pushAnimation);
        }

        public async Task HideProgressDialog()
        {
            // Pops without animation only when the popup is the top modal page. Otherwise the
            // popup stays on the modal stack and is only forgotten here.
            if (_progressPage != null && Navigation.ModalStack.LastOrDefault() == _progressPage)
            {
                await Navigation.PopModalAsync(false);
            }
            _progressPage = null;
        }

        public Task CloseCurrentModalPage()
        {
            return Navigation.ModalStack.Count > 0 ? Navigation.PopModalAsync() : Task.CompletedTask;
        }

        public void ClearCache()
        {
            _cache.Clear();
        }

        private Page CreatePage(object viewModel, out RoutingViewTypeEnum viewType)
        {
            var viewModelType = viewModel.GetType();
            // Lookup order is the exact view model type, then its generic definition, then a page
            // found by name. A page found by name is placed as None and never cached.
            if (!_views.TryGetValue(viewModelType, out var view) &&
                !(viewModelType.IsGenericType && _views.TryGetValue(viewModelType.GetGenericTypeDefinition(), out view)))
            {
                var pageType = FindPageByName(viewModelType)
                    ?? throw new InvalidOperationException($"No page found for {viewModelType.Name}");
                view = (pageType, pageType, RoutingViewTypeEnum.None, false);
            }
            viewType = view.ViewType;
            // The idiom picks the page variant; registrations with a single page type hold it in
            // both slots.
            var type = Device.Idiom == TargetIdiom.Phone ? view.Phone : view.Other;
            // With Cache set, the first page created for a type is stored and returned on later
            // calls until ClearCache.
            if (!view.Cache || !_cache.TryGetValue(type, out var page))
            {
                page = (Page)Activator.CreateInstance(type);
                if (view.Cache)
                {
                    _cache[type] = page;
                }
            }
            // The binding context is set on every call, so a cached page is rebound to the newest
            // view model.
            page.BindingContext = viewModel;
            return page;
        }

        private static Type FindPageByName(Type viewModelType)
        {
            // For example, SelectDialogViewModel`1 drops its generic arity to give
            // SelectDialogViewModel, then loses the ViewModel suffix, giving SelectDialogPage. A
            // name without the suffix, such as Settings, becomes SettingsPage.
            var name = viewModelType.Name.Split('`')[0];
            name = (name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "ViewModel".Length) : name) + "Page";
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    // Assemblies that fail to load some types still offer the ones that did load.
                    // The first non-abstract Page subclass with the name wins, in assembly order
                    // and regardless of namespace.
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .FirstOrDefault(t => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract);
        }
    }
}
