// Stand-in for Xamarin.Forms' Application and pages: Application (Current, MainPage, Resources, OnStart/OnSleep/
// OnResume, the modal stack), Page (OnAppearing/OnDisappearing, DisplayAlert, back button), ContentPage, NavigationPage
// (navigation stack, HasNavigationBar, TitleView), MasterDetailPage, and INavigation as pages see it.
// Written from the project's callers.
namespace Xamarin.Forms
{
    public class Application : Element
    {
        /// <summary>The size a page gets when it is shown (there is no real screen).</summary>
        internal const double ScreenWidth = 1280, ScreenHeight = 800;
        internal static event Action PageChanged;
        internal readonly List<Page> Modals = new List<Page>();
        Page _mainPage, _shown;

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (ReferenceEquals(_mainPage, value)) return;
                RemoveLogical(_mainPage);
                _mainPage = value;
                AddLogical(value);
                OnPropertyChanged();
                UpdateShown();
            }
        }

        public ResourceDictionary Resources
        {
            get => ResourcesField ??= new ResourceDictionary();
            set => ResourcesField = value;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        internal void SendStart() => OnStart();
        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();

        internal override IEnumerable<Element> LogicalChildren => new Element[] { _mainPage }.Concat(Modals);

        /// <summary>What is on screen: the top of the modal stack, else the main page, down to the current page of
        /// a navigation page or the detail of a master-detail page.</summary>
        internal Page VisiblePage => Leaf(Modals.LastOrDefault() ?? _mainPage);

        static Page Leaf(Page p) => p switch
        {
            NavigationPage n when n.CurrentPage != null => Leaf(n.CurrentPage),
            MasterDetailPage m when m.Detail != null => Leaf(m.Detail),
            _ => p
        };

        /// <summary>After any navigation: the page that went away disappears, the new one is sized and appears.</summary>
        internal void UpdateShown()
        {
            var now = VisiblePage;
            if (!ReferenceEquals(now, _shown))
            {
                var old = _shown;
                _shown = now;
                old?.SendDisappearing();
                now?.SendAppearing();
                now?.Layout(ScreenWidth, ScreenHeight);
            }
            PageChanged?.Invoke();
        }

        internal void PushModal(Page page)
        {
            Modals.Add(page);
            AddLogical(page);
            UpdateShown();
        }

        internal Page PopModal()
        {
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty.");
            var page = Modals[Modals.Count - 1];
            Modals.RemoveAt(Modals.Count - 1);
            RemoveLogical(page);
            UpdateShown();
            return page;
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        internal void SendAppearing() => OnAppearing();
        internal void SendDisappearing() => OnDisappearing();

        /// <summary>
        /// The default is always false here, including on a NavigationPage, which does not override
        /// it. In Xamarin.Forms a NavigationPage handles the back button by popping its top page
        /// when more than one page is on its stack.
        /// </summary>
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel) => AlertPresenter(title, message, null, cancel);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => AlertPresenter(title, message, accept, cancel);

        /// <summary>Shows an alert and gets its answer; the text host replaces it. Without a host the alert is written
        /// to standard output and the answer read from standard input.</summary>
        internal static Func<string, string, string, string, Task<bool>> AlertPresenter = (title, message, accept, cancel) =>
        {
            Console.WriteLine(AlertText(title, message, accept, cancel));
            return Task.FromResult(IsAccept(Console.ReadLine(), accept));
        };

        internal static string AlertText(string title, string message, string accept, string cancel)
            => $"*** {title}: {message} " + (accept == null ? $"[{cancel}]" : $"[{accept}] / [{cancel}]");

        internal static bool IsAccept(string answer, string accept)
        {
            answer = answer?.Trim();
            return accept != null && answer != null && (string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase)
                || new[] { "y", "yes", "ok", "1", "true" }.Contains(answer.ToLowerInvariant()));
        }

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(NavigationPage.GetTitleView(this));
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
            propertyChanged: (b, o, n) => { ((Element)b).RemoveLogical((Element)o); ((Element)b).AddLogical((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content);
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage),
            propertyChanged: (b, o, n) => { if (b is Element e) { e.RemoveLogical((Element)o); e.AddLogical((Element)n); } });

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static View GetTitleView(BindableObject page) => (View)page.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject page, View value) => page.SetValue(TitleViewProperty, value);

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }

        public Page CurrentPage => Stack.LastOrDefault();

        /// <summary>
        /// Push adds the page without checking whether it is already on the stack or already has a
        /// parent, unlike Xamarin.Forms, which throws when the pushed page already has a parent.
        /// </summary>
        internal void Push(Page page) => Change(() => { Stack.Add(page); AddLogical(page); });

        internal Page Pop()
        {
            if (Stack.Count <= 1) return null;
            var page = CurrentPage;
            Change(() => { Stack.Remove(page); RemoveLogical(page); });
            return page;
        }

        internal void Change(Action change)
        {
            change();
            OnPropertyChanged(nameof(CurrentPage));
            Application.Current?.UpdateShown();
        }

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Stack);
    }

    public class MasterDetailPage : Page
    {
        Page _detail;
        public Page Detail
        {
            get => _detail;
            set { RemoveLogical(_detail); _detail = value; AddLogical(value); Application.Current?.UpdateShown(); }
        }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(_detail);
    }

    /// <summary>INavigation as an element sees it: push/pop go to the navigation page that holds it, modal pushes to
    /// the application's modal stack.</summary>
    internal sealed class PageNavigation : INavigation
    {
        readonly Element _owner;
        public PageNavigation(Element owner) { _owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
                return (_owner as MasterDetailPage)?.Detail as NavigationPage;
            }
        }

        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Windows, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application is running.");

        public IReadOnlyList<Page> ModalStack => App.Modals.ToList();

        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                if (Nav != null) return Nav.Stack.ToList();
                for (var e = _owner; e != null; e = e.Parent) if (e is Page p) return new[] { p };
                return new Page[0];
            }
        }

        public Task PushAsync(Page page) { RequireNav.Push(page); return Task.CompletedTask; }
        public Task<Page> PopAsync() => Task.FromResult(RequireNav.Pop());

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The animated argument is ignored in this stub, and the push finishes before the task is
        /// returned. In Xamarin.Forms, true animates the modal transition.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) { App.PushModal(page); return Task.CompletedTask; }
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        /// <summary>
        /// The animated argument is ignored here, as it is for the modal push.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());
    }
}
