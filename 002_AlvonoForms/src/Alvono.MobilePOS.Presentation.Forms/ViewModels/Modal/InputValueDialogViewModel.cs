using System;
using System.ComponentModel;
using Alvono.Forms.Localization;

namespace Alvono.Forms.ViewModels.Modal
{
    /// <summary>A dialog that takes one value typed (or scanned) as text: <see cref="Value"/> is the text converted to the value's type.</summary>
    public class InputValueDialogViewModel<T> : InputDialogViewModel<T>
    {
        private string _inputText;
        private KeyPadEnum _keyPad = KeyPadEnum.Text;

        public InputValueDialogViewModel(ILocalizer localizer) : base(localizer) { }

        public string InputText { get => _inputText; set => SetProperty(ref _inputText, value); }
        public KeyPadEnum KeyPad { get => _keyPad; set => SetProperty(ref _keyPad, value); }
        public T Value { get; private set; }

        protected override bool IsValid()
        {
            try
            {
                Value = string.IsNullOrEmpty(InputText) ? default : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(InputText);
            }
            catch (Exception)
            {
                ValidationMessage = _localizer?.Translate("InvalidValue");
                return false;
            }
            Result = Value;
            return true;
        }
    }

    /// <summary>A dialog whose view model checks its own input (a PIN, a code) and keeps what it found.</summary>
    public class BaseInputDialogViewModel : InputDialogViewModel<object>
    {
        public BaseInputDialogViewModel(ILocalizer localizer) : base(localizer) { }
    }
}
