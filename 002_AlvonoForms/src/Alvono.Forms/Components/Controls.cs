/*
 * Small Xamarin.Forms control subclasses for the app's pages. EntryEx can select an entry's whole
 * text, and ListViewEx turns list selection into a call to a bindable command. IconLabel turns a
 * FontIconEnum into the label's text. IconButton and IconButtonNum only expose bindable Icon,
 * content alignment and Number values, which nothing in this code reads. Each bindable property is
 * registered against its declaring control, so it can be set from bindings and styles.
 */
using System.Windows.Input;
using Alvono.Base.Base.Enums;
using Xamarin.Forms;

namespace Alvono.Forms.Components
{
    /// <summary>Entry whose whole text can be selected, so typing replaces the proposed value</summary>
    public class EntryEx : Entry
    {
        /// <summary>
        /// The selection starts at position 0 and covers the full text length. A null Text gives a
        /// zero-length selection, so on an empty entry this only moves the cursor to the start.
        /// </summary>
        public void SelectAll()
        {
            CursorPosition = 0;
            SelectionLength = Text?.Length ?? 0;
        }
    }

    /// <summary>List view that runs <see cref="ItemSelectedCommand"/> with the item picked</summary>
    public class ListViewEx : ListView
    {
        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(ListViewEx));

        public ListViewEx()
        {
            ItemSelected += (sender, e) =>
            {
                // ItemSelected also fires with a null item when the selection is cleared; that
                // case is skipped, and so is any item the bound command refuses through
                // CanExecute. The selection itself is left in place.
                if (e.SelectedItem != null && ItemSelectedCommand?.CanExecute(e.SelectedItem) == true)
                {
                    ItemSelectedCommand.Execute(e.SelectedItem);
                }
            };
        }

        public ICommand ItemSelectedCommand
        {
            get => (ICommand)GetValue(ItemSelectedCommandProperty);
            set => SetValue(ItemSelectedCommandProperty, value);
        }
    }

    /// <summary>Label showing the glyph of an icon font character</summary>
    public class IconLabel : Label
    {
        /// <summary>
        /// When Icon changes, the enum's numeric value becomes the single UTF-16 character used as
        /// Text. None clears the text rather than showing character 0. The default is None, and the
        /// callback does not run for the default, so a new label starts with whatever Text it was
        /// given.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FontIconEnum), typeof(IconLabel), FontIconEnum.None,
            propertyChanged: (b, o, n) => ((IconLabel)b).Text = ((FontIconEnum)n) == FontIconEnum.None ? string.Empty : ((char)(int)(FontIconEnum)n).ToString());

        public FontIconEnum Icon
        {
            get => (FontIconEnum)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

    /// <summary>Button with an icon beside its text</summary>
    public class IconButton : Button
    {
        /// <summary>
        /// This class only stores both values; HorizontalContentOptions defaults to Start.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FontIconEnum), typeof(IconButton), FontIconEnum.None);
        public static readonly BindableProperty HorizontalContentOptionsProperty = BindableProperty.Create(nameof(HorizontalContentOptions), typeof(LayoutOptions), typeof(IconButton), LayoutOptions.Start);

        public FontIconEnum Icon
        {
            get => (FontIconEnum)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public LayoutOptions HorizontalContentOptions
        {
            get => (LayoutOptions)GetValue(HorizontalContentOptionsProperty);
            set => SetValue(HorizontalContentOptionsProperty, value);
        }
    }

    /// <summary>Icon button that also shows a number (e.g. the item count on the pay button)</summary>
    public class IconButtonNum : IconButton
    {
        /// <summary>
        /// A string rather than a number, so any text can be bound; it is null by default.
        /// </summary>
        public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(string), typeof(IconButtonNum));

        public string Number
        {
            get => (string)GetValue(NumberProperty);
            set => SetValue(NumberProperty, value);
        }
    }

    /// <summary>
    /// Adds no members to ActivityIndicator.
    /// </summary>
    public class AlvonoActivityIndicator : ActivityIndicator
    {
    }
}
