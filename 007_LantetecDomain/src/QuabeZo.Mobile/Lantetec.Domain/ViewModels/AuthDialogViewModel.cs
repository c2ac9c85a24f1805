/*
 * Backs a PIN entry dialog that identifies a user and passes only users who may continue. IsValid
 * looks the user up by PIN and rejects unknown PINs, disabled accounts and, when
 * CheckUserIsLoggedIn is set, users who are not among the logged users, each time putting a
 * translated reason in Message. InitializeAsync clears the entry and subscribes to key-down app
 * messages, which Handle forwards to the SendKeyDown delegate, so the view must assign that
 * delegate before any key message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.ViewModels
{
    public class AuthDialogViewModel : BaseInputDialogViewModel, IAppMessageReceiver, IHardwareKeyboardViewModel
    {
        private readonly IUserRepository _userRepository;
        private readonly IGlobalState _globalState;
        private readonly IAppMessageService _appMessageService;

        private string _pinCode;
        private string _message;
        private User _user;
        private bool _checkUserIsLoggedIn;
        /// <summary>
        /// Set by the view to take hardware key codes; while it is null, Handle throws a
        /// NullReferenceException.
        /// </summary>
        private Action<int> _sendKeyDown;
        /// <summary>
        /// Controls start enabled.
        /// </summary>
        private bool _isControlsEnabled = true;

        public AuthDialogViewModel(ILocalizer localizer, IUserRepository userRepository, IGlobalState globalState,
            IAppMessageService appMessageService) : base(localizer)
        {
            _userRepository = userRepository;
            _globalState = globalState;
            _appMessageService = appMessageService;
        }

        public string PinCode
        {
            get => _pinCode;
            set
            {
                if (string.Equals(_pinCode, value, StringComparison.Ordinal)) return;
                _pinCode = value;
                RaisePropertyChanged(nameof(PinCode));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public User User
        {
            get => _user;
            set
            {
                if (Equals(_user, value)) return;
                _user = value;
                RaisePropertyChanged(nameof(User));
            }
        }

        public bool CheckUserIsLoggedIn
        {
            get => _checkUserIsLoggedIn;
            set
            {
                if (_checkUserIsLoggedIn == value) return;
                _checkUserIsLoggedIn = value;
                RaisePropertyChanged(nameof(CheckUserIsLoggedIn));
            }
        }

        public bool IsControlsEnabled
        {
            get => _isControlsEnabled;
            set
            {
                if (_isControlsEnabled == value) return;
                _isControlsEnabled = value;
                RaisePropertyChanged(nameof(IsControlsEnabled));
            }
        }

        public ICommand LoginCommand { get; }

        public Action<int> SendKeyDown
        {
            get => _sendKeyDown;
            set
            {
                if (Equals(SendKeyDown, value)) return;
                _sendKeyDown = value;
                RaisePropertyChanged(nameof(SendKeyDown));
            }
        }

        public void Handle(AppEvent appMessage, object data)
        {
            // Only SendKeyDown is subscribed, so appMessage isn't checked; Convert.ToInt32 turns
            // null into 0 and throws FormatException on text that isn't a number.
            SendKeyDown.Invoke(Convert.ToInt32(data));
        }

        public override System.Threading.Tasks.Task InitializeAsync()
        {
            // Clears the previous PIN and message each time the dialog starts, so an earlier
            // failure's text isn't shown again.
            PinCode = null;
            Message = null;
            _appMessageService.Subscribe(this, new List<AppEvent>
            {
                AppEvent.SendKeyDown
            });
            return System.Threading.Tasks.Task.CompletedTask;
        }

        protected override bool IsValid()
        {
            // User is set before the checks, so a disabled or not signed-in user stays in User
            // even when validation fails.
            User = _userRepository.Login(PinCode);

            if (User == null)
            {
                Message = _localizer.Translate("PincodeNotFound");
                return false;
            }

            if (User.IsDisabled)
            {
                Message = _localizer.Translate("YourAccountWasDisabled");
                return false;
            }

            if (CheckUserIsLoggedIn)
            {
                // With an empty LoggedUsers list, All returns true, so every user is rejected as
                // not signed in.
                if (_globalState.LoggedUsers.All(u => u.Id != User.Id))
                {
                    Message = _localizer.Translate("NotSignedIn");
                    return false;
                }
            }

            return true;
        }
    }
}
