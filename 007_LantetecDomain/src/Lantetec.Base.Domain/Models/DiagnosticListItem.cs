/*
 * Bindable row for a diagnostics list, pairing a name and value with a command that deletes the
 * row. Each setter returns early on an unchanged value and otherwise raises a change notification;
 * the string setters compare ordinally, so a change in letter case alone still counts as a change.
 */
using System.Windows.Input;
using Alvono.Base;

namespace Lantetec.Domain.Models
{
    public class DiagnosticListItem : BindableBase
    {
        private string _name;
        private string _value;
        private ICommand _deleteCommand;

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, System.StringComparison.Ordinal)) return;
                _name = value;
                RaisePropertyChanged();
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                if (string.Equals(_value, value, System.StringComparison.Ordinal)) return;
                _value = value;
                RaisePropertyChanged();
            }
        }

        public ICommand DeleteCommand
        {
            get => _deleteCommand;
            set
            {
                if (Equals(_deleteCommand, value)) return;
                _deleteCommand = value;
                RaisePropertyChanged();
            }
        }
    }
}
