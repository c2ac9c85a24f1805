/*
 * Holds a busy flag and a message for data binding, and derives IsEnabled and MessageIsVisible
 * from them. Both setters ignore unchanged values and also raise notifications for the derived
 * properties, so the message shows only while busy and not empty.
 */
using System;
using Alvono.Base;
using Lantetec.Domain.Interfaces;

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
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                // The derived properties have no setters, so their notifications must be raised
                // here. Without them, bound views would keep showing stale values.
                RaisePropertyChanged(nameof(IsEnabled));
                RaisePropertyChanged(nameof(MessageIsVisible));
                RaisePropertyChanged();
            }
        }

        public bool IsEnabled => !IsBusy;

        public string Message
        {
            get => _message;
            set
            {
                // The comparison is ordinal, and null differs from an empty string, so changing
                // between the two still raises notifications.
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _message = value;
                RaisePropertyChanged(nameof(MessageIsVisible));
                RaisePropertyChanged();
            }
        }

        public bool MessageIsVisible => IsBusy && !string.IsNullOrEmpty(Message);
    }
}
