/*
 * A dialog view model that adds no state or behaviour of its own.
 */
using Alvono.Forms.ViewModels.Base;

namespace GallaVel.ViewModels
{
    public class EmptyViewModel : ViewModelDialogBase
    {
        public EmptyViewModel()
        { 

        }
    }

}
