/*
 * Popup dialog state: a message text and a button described by a visibility flag, its text and its
 * command.
 */
using System.Windows.Input;

namespace Alvono.Forms.Interfaces
{
    public interface IMessagePopupDialogViewModel
    {
        string Message { get; set; }

        bool ShowButton { get; set; }

        string ButtonText { get; set; }

        ICommand ButtonCommand { get; set; }
    }
}
