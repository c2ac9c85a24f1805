// Stand-in for Xamarin.Forms' element tree: Element (parent, BindingContext inherited down, x:Name scope, dynamic
// resources), VisualElement (visibility, styles, behaviors, animations that complete at once), View, the layouts the
// XAML uses (Grid, StackLayout, FlexLayout, ScrollView, Frame, ContentView), BindableLayout and CompressedLayout.
// Written from the project's C# and XAML callers.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;
        Dictionary<BindableProperty, string> _dynamic;
        internal ResourceDictionary ResourcesField;
        internal NameScope NameScope;
        internal string XName;

        public string AutomationId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (ReferenceEquals(_parent, value)) return;
                _parent = value;
                if (value != null) InheritContext(value.BindingContext);
                Attached(this);
                OnPropertyChanged(nameof(Parent));
            }
        }

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList()) child?.InheritContext(BindingContext);
        }

        /// <summary>After an element joins a tree, ancestor-relative bindings and dynamic resources are looked up again.</summary>
        static void Attached(Element e)
        {
            foreach (var b in e.Bindings.Values.Where(b => b.IsRelative).ToList()) b.Apply();
            if (e._dynamic != null) foreach (var d in e._dynamic.ToList()) e.ApplyDynamic(d.Key, d.Value);
            foreach (var child in e.LogicalChildren.ToList()) if (child != null) Attached(child);
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            (_dynamic ??= new Dictionary<BindableProperty, string>())[property] = key;
            ApplyDynamic(property, key);
        }

        /// <summary>
        /// The lookup runs only from SetDynamicResource and when the element joins a tree. A later
        /// change to a dictionary entry does not reach the property here, unlike Xamarin.Forms,
        /// where a dynamic resource follows its key's current value. A key found nowhere leaves the
        /// property unchanged.
        /// </summary>
        void ApplyDynamic(BindableProperty property, string key)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.ResourcesField != null && e.ResourcesField.TryGetValue(key, out var v)) { Set(v); return; }
            if (Application.Current?.ResourcesField?.TryGetValue(key, out var app) == true) Set(app);

            void Set(object v)
            {
                if (XamlConvert.TryConvert(v, property.ReturnType, null, null, out var converted))
                    SetValueCore(property, converted, SetOrigin.Local);
            }
        }

        internal void AddLogical(Element child) { if (child != null) child.Parent = this; }
        internal void RemoveLogical(Element child) { if (child != null && child.Parent == this) child.Parent = null; }

        internal object FindName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.Find(name);
            return null;
        }
    }

    /// <summary>The x:Name table of one loaded XAML document or template instance; template scopes see their document's.</summary>
    internal sealed class NameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        readonly NameScope _outer;
        public NameScope(NameScope outer) { _outer = outer; }
        public void Register(string name, object value) => _names[name] = value;
        public object Find(string name) => _names.TryGetValue(name, out var v) ? v : _outer?.Find(name);
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindName(name);
    }

    /// <summary>Children that take their owner as Parent.</summary>
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element _owner;
        internal ElementCollection(Element owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.AddLogical(item); }
        protected override void SetItem(int index, T item) { _owner.RemoveLogical(this[index]); base.SetItem(index, item); _owner.AddLogical(item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); _owner.RemoveLogical(old); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); old.ForEach(_owner.RemoveLogical); }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    public class NavigableElement : Element
    {
        public INavigation Navigation => new PageNavigation(this);
    }

    public class VisualElement : NavigableElement
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement),
            propertyChanged: (b, o, n) => ((Style)n)?.Apply(b));
        Behaviors _behaviors;
        double _width = -1, _height = -1;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<Behavior> Behaviors => _behaviors ??= new Behaviors(this);
        /// <summary>Asks for the input focus (the text host has one input line, so a visible, enabled element gets it).</summary>
        public bool Focus() => IsVisible && IsEnabled;

        public ResourceDictionary Resources
        {
            get => ResourcesField ??= new ResourceDictionary();
            set => ResourcesField = value;
        }

        public double Width => _width;
        public double Height => _height;
        public event EventHandler SizeChanged;

        /// <summary>Gives the element its size, as a layout pass would, and raises SizeChanged when it changes.</summary>
        internal void Layout(double width, double height)
        {
            if (_width == width && _height == height) return;
            _width = width; _height = height;
            OnPropertyChanged(nameof(Width));
            OnPropertyChanged(nameof(Height));
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>There is no screen to animate on: animations set their end value and complete at once.</summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// The length and easing are ignored, and FadeTo below works the same way. The returned
        /// true is the value Xamarin.Forms uses to report an animation that was canceled, not one
        /// that ran to its end.
        /// </summary>
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            view.Scale = scale;
            return Task.FromResult(true);
        }

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            view.Opacity = opacity;
            return Task.FromResult(true);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View));
        ElementCollection<GestureRecognizer> _gestures;
        internal ItemsView OwnerList;
        internal int ItemIndex;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<GestureRecognizer> GestureRecognizers => _gestures ??= new ElementCollection<GestureRecognizer>(this);

        internal override IEnumerable<Element> LogicalChildren => (IEnumerable<Element>)_gestures ?? Enumerable.Empty<Element>();
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        ElementCollection<T> _children;
        public IList<T> Children => _children ??= new ElementCollection<T>(this);
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
            propertyChanged: (b, o, n) => { ((Element)b).RemoveLogical((Element)o); ((Element)b).AddLogical((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content);
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        View _content;
        public View Content
        {
            get => _content;
            set { RemoveLogical(_content); _content = value; AddLogical(value); OnPropertyChanged(); }
        }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content);
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout));
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6.0);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(FlexDirection), typeof(FlexLayout), FlexDirection.Row);
        public static readonly BindableProperty WrapProperty = BindableProperty.Create(nameof(Wrap), typeof(FlexWrap), typeof(FlexLayout));
        public static readonly BindableProperty JustifyContentProperty = BindableProperty.Create(nameof(JustifyContent), typeof(FlexJustify), typeof(FlexLayout), FlexJustify.Start);
        public static readonly BindableProperty AlignItemsProperty = BindableProperty.Create(nameof(AlignItems), typeof(FlexAlignItems), typeof(FlexLayout));
        public static readonly BindableProperty AlignContentProperty = BindableProperty.Create(nameof(AlignContent), typeof(FlexAlignContent), typeof(FlexLayout));
        public FlexDirection Direction { get => (FlexDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
        public FlexWrap Wrap { get => (FlexWrap)GetValue(WrapProperty); set => SetValue(WrapProperty, value); }
        public FlexJustify JustifyContent { get => (FlexJustify)GetValue(JustifyContentProperty); set => SetValue(JustifyContentProperty, value); }
        public FlexAlignItems AlignItems { get => (FlexAlignItems)GetValue(AlignItemsProperty); set => SetValue(AlignItemsProperty, value); }
        public FlexAlignContent AlignContent { get => (FlexAlignContent)GetValue(AlignContentProperty); set => SetValue(AlignContentProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinitionCollection : ObservableCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : ObservableCollection<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6.0);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6.0);

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);
    }

    public static class CompressedLayout
    {
        public static readonly BindableProperty IsHeadlessProperty = BindableProperty.CreateAttached("IsHeadless", typeof(bool), typeof(CompressedLayout), false);
        public static bool GetIsHeadless(BindableObject b) => (bool)b.GetValue(IsHeadlessProperty);
        public static void SetIsHeadless(BindableObject b, bool value) => b.SetValue(IsHeadlessProperty, value);
    }

    /// <summary>Fills a layout's children from an items source and a template, and follows the source's changes.</summary>
    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout),
            propertyChanged: (b, o, n) =>
            {
                if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= Handler(b);
                if (n is INotifyCollectionChanged nc) nc.CollectionChanged += Handler(b);
                Fill(b);
            });
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout),
            propertyChanged: (b, o, n) => Fill(b));
        static readonly BindableProperty HandlerProperty = BindableProperty.CreateAttached("Handler", typeof(NotifyCollectionChangedEventHandler), typeof(BindableLayout));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        static NotifyCollectionChangedEventHandler Handler(BindableObject b)
        {
            if (b.GetValue(HandlerProperty) is NotifyCollectionChangedEventHandler h) return h;
            // Any change to the source, whatever its action, clears and rebuilds every child view.
            // Xamarin.Forms instead applies adds, removes and moves item by item.
            h = (s, e) => { if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(() => Fill(b)); else Fill(b); };
            b.SetValue(HandlerProperty, h);
            return h;
        }

        static void Fill(BindableObject b)
        {
            if (!(b is Layout<View> layout)) return;
            layout.Children.Clear();
            var source = GetItemsSource(b);
            if (source == null) return;
            var template = GetItemTemplate(b);
            foreach (var item in source.Cast<object>().ToList())
            {
                var view = template?.CreateView() ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                layout.Children.Add(view);
            }
        }
    }
}
