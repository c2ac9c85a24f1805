/*
 * Generic base for the modal dialog view models, holding the title, the button texts, the
 * validation state and a typed Result that starts from DefaultValue. CloseCommand turns its
 * parameter into a bool and calls Close. On OK, Close first runs Validate, whose IsValid override
 * in a subclass checks the input and writes Result. Only then does Close record
 * DialogResultSuccess and invoke NavigatedAction.
 */
using System;
using System.Windows.Input;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Base;
using Xamarin.Forms;

namespace Alvono.Forms.ViewModels.Modal
{
    /// <summary>
    /// Base of the modal dialogs: closes through <see cref="CloseCommand"/> ("true" = OK, anything else = cancel),
    /// an OK is only taken when <see cref="Validate"/> passes. The navigation service sets <see cref="NavigatedAction"/> to remove the page.
    /// </summary>
    public class InputDialogViewModel<TResult> : ViewModelBase, IInputDialogViewModel<TResult>
    {
        /// <summary>
        /// Kept for subclasses, which translate their validation messages with it.
        /// </summary>
        protected ILocalizer _localizer;
        private string _dialogTitle;
        private string _okText;
        private string _cancelText;
        private string _validationMessage;
        private bool _isNotValid;
        private TResult _defaultValue;
        private TResult _result;

        public InputDialogViewModel(ILocalizer localizer)
        {
            _localizer = localizer;
            // The null-conditional call leaves the button texts null when no localizer is given,
            // instead of throwing.
            _okText = localizer?.Translate("OK");
            _cancelText = localizer?.Translate("Cancel");
            // A bool parameter is taken as it is; anything else is compared by its text, ignoring
            // case. So "True" or "TRUE" means OK, while null, "false" or "1" mean cancel.
            CloseCommand = new Command(p => Close(p is bool b ? b : string.Equals(p?.ToString(), "true", StringComparison.OrdinalIgnoreCase)));
        }

        public InputDialogViewModel(TResult defaultValue, ILocalizer localizer) : this(localizer)
        {
            DefaultValue = defaultValue;
        }

        public string DialogTitle { get => _dialogTitle; set => SetProperty(ref _dialogTitle, value); }
        public string OkText { get => _okText; set => SetProperty(ref _okText, value); }
        public string CancelText { get => _cancelText; set => SetProperty(ref _cancelText, value); }
        public string ValidationMessage { get => _validationMessage; set => SetProperty(ref _validationMessage, value); }
        /// <summary>
        /// Only Validate changes this, always to the inverse of its result.
        /// </summary>
        public bool IsNotValid { get => _isNotValid; private set => SetProperty(ref _isNotValid, value); }
        /// <summary>
        /// Stays false until Close runs with an outcome that is accepted.
        /// </summary>
        public bool DialogResultSuccess { get; set; }
        public Action NavigatedAction { get; set; }
        public ICommand CloseCommand { get; set; }

        public TResult Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        /// <summary>
        /// Lets callers that only know the non-generic interface read the result as an object.
        /// </summary>
        object IInputDialogViewModel.Result => Result;

        public virtual TResult DefaultValue
        {
            get => _defaultValue;
            // Assigns the field, copies the value into Result, then raises the change notice
            // itself. A dialog cancelled or never validated therefore still reports the default.
            set
            {
                _defaultValue = value;
                Result = value;
                RaisePropertyChanged();
            }
        }

        public bool Validate()
        {
            var valid = IsValid();
            IsNotValid = !valid;
            return valid;
        }

        /// <summary>
        /// By default every input passes; overrides also set ValidationMessage and Result.
        /// </summary>
        protected virtual bool IsValid()
        {
            return true;
        }

        public virtual void Close(bool success)
        {
            // Cancel skips validation, so it always closes. A failed OK returns with the dialog
            // still open, IsNotValid true and DialogResultSuccess unchanged.
            if (success && !Validate())
            {
                return;
            }
            DialogResultSuccess = success;
            // Without an action set, the outcome is still recorded but nothing closes the page.
            NavigatedAction?.Invoke();
        }
    }
}
