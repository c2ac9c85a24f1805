using System;
using System.Windows.Input;
namespace Alvono.Forms.Interfaces
{
    public interface IInputDialogViewModel : IInputDialogViewModelBase
    {
        string DialogTitle { get; set; }
        string OkText { get; set; }
        string CancelText { get; set; }

        /// <summary>
        /// Validate is a call that returns a bool, while IsNotValid is only read.
        /// </summary>
        bool Validate();
        bool IsNotValid { get; }
        /// <summary>
        /// Result of a Dialog
        /// </summary>
        bool DialogResultSuccess { get; set; }
        /// <summary>
        /// Result of a dialog or a navigation
        /// </summary>
        object Result { get; }
        /// <summary>
        /// Settable, so the caller supplies what runs after navigation.
        /// </summary>
        Action NavigatedAction { get; set; }
    }

    /// <summary>
    /// Interface for base input dialog functionality
    /// </summary>
    public interface IInputDialogViewModelBase
    {
        /// <summary>
        /// Dialog close command
        /// </summary>
        ICommand CloseCommand { get; set; }
    }

    /// <summary>
    /// Interface for input dialog easy manipulation
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    public interface IInputDialogViewModel<TResult> : IInputDialogViewModel, IInputDialogViewModelBase
    {
        /// <summary>
        /// Typed default for the dialog, while Result is only exposed as object.
        /// </summary>
        TResult DefaultValue { get; set; }
    }

}
