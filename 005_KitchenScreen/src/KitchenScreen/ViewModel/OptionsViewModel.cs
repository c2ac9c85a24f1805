/*
 * Builds the option menu as two named groups, a translated settings group and a language group,
 * and reports the user's pick through the OptionSelected event instead of acting on it itself;
 * cancelling closes the modal page.
 */
using Alvono.Base;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using System;
using Lantetec.Domain.Interfaces;

namespace KitchenScreen.ViewModel
{
    /// <summary>
    /// Grouping list whose Name serves as the group header while its string items are the
    /// selectable rows.
    /// </summary>
    public class OptionGroup : System.Collections.Generic.List<string>
    {
        public string Name { get; private set; }
        public OptionGroup(string name)
        {
            this.Name = name;
        }
    }
    public class OptionsViewModel : BindableBase
    {
        private string _selectedOption;
        public event EventHandler<string> OptionSelected;

        public OptionsViewModel(ILocalizer localizer)
        {
            this.Options = new ObservableCollection<OptionGroup>
            {
                new OptionGroup(localizer.Translate("Settings"))
                {
                    // These entries are stored already translated, so an OptionSelected handler
                    // receives text in the current language, while the language group passes its
                    // raw codes.
                    localizer.Translate("ShowHistory"),localizer.Translate("Tiles"),localizer.Translate("Deactivate"),
                },
                new OptionGroup(localizer.Translate("Languages"))
                {
                    "EN","NL"
                }
            };

            this.CancelCommand
                 = new Command(async () =>
                 {
                     // Cancel assumes the options page was pushed modally onto the navigation of
                     // the current main page.
                     await ((NavigableElement)Xamarin.Forms.Application.Current.MainPage).Navigation.PopModalAsync();
                 });

            this.SelectCommand = new Command((option) =>
            {
                this.OptionSelected?.Invoke(this, (string)option);
            });
        }


        public ICommand CancelCommand { get; }
        public ICommand SelectCommand { get; }

        private ObservableCollection<OptionGroup> _options;
        public ObservableCollection<OptionGroup> Options
        {
            get { return this._options; }
            set
            {
                if (object.Equals(this.Options, value))
                    return;
                this._options = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
