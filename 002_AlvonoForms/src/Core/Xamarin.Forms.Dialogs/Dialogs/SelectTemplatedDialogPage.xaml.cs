/*
 * Page compiled from XAML that lets callers supply a DataTemplate through a bindable property, so
 * the value can be set directly or by data binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTemplatedDialogPage : ContentPage
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(SelectTemplatedDialogPage));

        public SelectTemplatedDialogPage()
        {
            InitializeComponent();
        }

        public DataTemplate ItemTemplate
        {
            // Reads null when nothing has been set, since the property is registered without a
            // default.
            get => GetValue(ItemTemplateProperty) as DataTemplate;
            set
            {
                // An equal value returns early, so neither SetValue nor the explicit change
                // notification runs.
                if (Equals(ItemTemplate, value))
                {
                    return;
                }

                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }
    }
}
