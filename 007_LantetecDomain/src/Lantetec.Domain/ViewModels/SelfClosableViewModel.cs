/*
 * A dialog that counts down and closes itself unless the user confirms first. SecondsToClose must
 * be set before InitializeAsync, which copies it into Seconds. It then starts a one-second
 * platform timer that decrements Seconds and closes the dialog when Seconds reaches zero.
 * ConfirmCommand marks the dialog closed, so the timer neither closes it a second time nor keeps
 * running.
 */
namespace Lantetec.Domain.ViewModels {
    using Alvono.Forms;
    using Alvono.Forms.Interfaces;
    using Alvono.Forms.Localization;
    using Alvono.Forms.ViewModels.Modal;
    using System;
    using System.Threading.Tasks;  
    using Lantetec.Domain.Interfaces;
    using System.Windows.Input;

    public class SelfClosableViewModel : InputDialogViewModel<object>
    {
        private readonly IPlatformFeatures _platformFeatures;

        /// <summary>
        /// Set only by ConfirmCommand, and checked on each timer tick.
        /// </summary>
        private bool _isClosed;

        private string _message;

        private int _secondsToClose;

        private int _seconds;

        public SelfClosableViewModel(
            ILocalizer localizer,
            ICommandFactory commandFactory,
            IPlatformFeatures platformFeatures)
            : base(localizer)
        {
            // The base dialog's cancel button is relabelled with the translated "OK".
            CancelText = localizer.Translate("OK");

            ConfirmCommand = commandFactory.CreateCommand<SelfClosableViewModel>("Confirm", () =>
            {
                // The flag is set before CloseCommand runs, so a tick arriving afterwards sees it
                // and stops.
                _isClosed = true;

                CloseCommand?.Execute(null);
            });

            _platformFeatures = platformFeatures;
        }

        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _message = value;

                RaisePropertyChanged();
            }
        }

        public int SecondsToClose
        {
            get => _secondsToClose;
            set
            {
                if (_secondsToClose == value)
                {
                    return;
                }

                _secondsToClose = value;

                RaisePropertyChanged();
            }
        }

        public int Seconds
        {
            get => _seconds;
            // The setter is private, so only the countdown changes the value shown to the view.
            private set
            {
                if (_seconds == value)
                {
                    return;
                }

                _seconds = value;

                RaisePropertyChanged();
            }
        }

        public ICommand ConfirmCommand { get; }  

        public override Task InitializeAsync()
        {
            Seconds = SecondsToClose;

            _platformFeatures.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // For example, with SecondsToClose 3, ticks give 2 and 1 and keep going, then 0
                // closes the dialog and the callback returns false. With 0 or less, the first tick
                // goes negative, so it never closes and the callback stops.
                Seconds--;

                if (Seconds == 0 && !_isClosed)
                {
                    CloseCommand.Execute(null);
                }

                return !_isClosed && Seconds > 0;
            });
            
            return base.InitializeAsync();
        }
    }
}
