/*
 * Lets a label show text built from a bindable list of coloured pieces. Assigning the Spans
 * property rebuilds the label's formatted text from the list, converting each System.Drawing
 * colour to a Xamarin.Forms colour.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace KitchenScreen.Controls
{
    public class Span
    {
        public string Text { get; set; }
        public System.Drawing.Color Color { get; set; }
    }
    
    public class SpanLabel : Label
    {
        public static readonly BindableProperty SpansProperty =
            BindableProperty.Create(nameof(Spans), typeof(ObservableCollection<Span>),
                typeof(ObservableCollection<Span>), new ObservableCollection<Span>(),propertyChanged: OnSpansPropertyChanged);

        public ObservableCollection<Span> Spans
        {
            get => (ObservableCollection<Span>)GetValue(SpansProperty);
            set
            {
                // Assigning the same collection again does nothing, so the label is not rebuilt.
                if (object.Equals(Spans, value))
                    return;

                SetValue(SpansProperty, value);
                OnPropertyChanged(nameof(Spans));
            }
        }

        static void OnSpansPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (Label)bindable;

            var spans = (ObservableCollection<Span>)newValue;

            // A null or empty list leaves the previous formatted text in place.
            if (spans != null && spans.Any())
            {
                label.FormattedText = null;
                var fs = new FormattedString();
                // Only assigning Spans triggers a rebuild, so items added to the collection
                // afterwards do not show.
                foreach (var item in spans)
                {
                    fs.Spans.Add(new Xamarin.Forms.Span
                    {
                        Text = item.Text,
                        TextColor = (Color)item.Color
                    });  
                }
                label.FormattedText = fs;
            }
        }

        public SpanLabel()
        {
        }
    }
}
