using System.Windows.Input;
using Alvono.Base.Base.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;

namespace Alvono.Forms.ViewModels.Modal
{
    /// <summary>
    /// Message with an icon, answered Yes (OK button) or No (cancel button)
    /// </summary>
    public class MessageDialogViewModel : InputDialogViewModel<bool>
    {
        private string _message, _buttonText;
        private bool _showButton, _isVisibleButtons = true;
        private FontIconEnum _icon = FontIconEnum.exclamation_triangle;
        private ICommand _buttonCommand;

        public MessageDialogViewModel(ILocalizer localizer) : base(localizer)
        {
            OkText = localizer.Translate("Yes");
            CancelText = localizer.Translate("No");
        }

        public string Message { get => _message; set => SetProperty(ref _message, value); }
        public FontIconEnum Icon { get => _icon; set => SetProperty(ref _icon, value); }
        public bool ShowButton { get => _showButton; set => SetProperty(ref _showButton, value); }
        public string ButtonText { get => _buttonText; set => SetProperty(ref _buttonText, value); }
        public ICommand ButtonCommand { get => _buttonCommand; set => SetProperty(ref _buttonCommand, value); }
        public bool IsVisibleButtons { get => _isVisibleButtons; set => SetProperty(ref _isVisibleButtons, value); }
    }

    /// <summary>
    /// Message with a single OK button: closing it is a confirmation
    /// </summary>
    public class MessageDialogOkViewModel : MessageDialogViewModel
    {
        public MessageDialogOkViewModel(ILocalizer localizer) : base(localizer)
        {
            CancelText = localizer.Translate("OK");
        }

        public override void Close(bool success)
        {
            base.Close(true);
        }
    }

    /// <summary>
    /// Progress popup: message, icon and an optional button (e.g. cancel a card payment)
    /// </summary>
    public class MessagePopupDialogViewModel : MessageDialogViewModel, IMessagePopupDialogViewModel
    {
        public MessagePopupDialogViewModel(ILocalizer localizer) : base(localizer)
        {
            Icon = FontIconEnum.Clock;
            IsVisibleButtons = false;
        }
    }

    /// <summary>
    /// Text shown in full with a close button
    /// </summary>
    public class DetailViewModel : InputDialogViewModel<object>
    {
        private string _message;

        public DetailViewModel(ILocalizer localizer) : base(localizer)
        {
            CancelText = localizer.Translate("Close");
        }

        public string Message { get => _message; set => SetProperty(ref _message, value); }
    }
}
