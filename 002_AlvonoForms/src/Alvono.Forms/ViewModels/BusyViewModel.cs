/*
 * Holds a busy flag and an optional message for binding, and derives an enabled flag and a
 * message-visibility flag from them. Each setter raises change notifications for every value that
 * depends on what it changed.
 */
using Alvono.Base;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.ViewModels
{
    public class BusyViewModel : BindableBase, IBusyViewModel
    {
        private bool _isBusy;
        private string _message;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;

                _isBusy = value;

                // The derived properties have no setters, so their notifications are raised here;
                // the equality check above skips events when nothing changes.
                RaisePropertyChanged(nameof(IsEnabled)); 
                RaisePropertyChanged(nameof(MessageIsVisible));
                RaisePropertyChanged(nameof(IsBusy));

            }
        }

        public bool IsEnabled => !IsBusy;

        public string Message
        {
            get => _message;
            set
            {
                if (_message == value)
                    return;

                _message = value;

                RaisePropertyChanged(nameof(MessageIsVisible));
                RaisePropertyChanged(nameof(Message));
            }
        }

        public bool MessageIsVisible => IsBusy && !string.IsNullOrEmpty(Message);
    }
}
