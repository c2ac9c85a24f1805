/*
 * Holds a bindable list of items together with the currently selected item. Both raise a change
 * notification only when the value actually changes.
 */
using System.Collections.ObjectModel;
using Alvono.Forms.ViewModels.Base;

namespace Lantetec.Domain.ViewModels
{
    public class SelectionViewModel<T> : ViewModelBase
    {
        private T _selected;
        private ObservableCollection<T> _list = new ObservableCollection<T>();

        /// <summary>
        /// The setter is private, so callers fill the existing collection rather than replacing it.
        /// </summary>
        public ObservableCollection<T> List
        {
            get => _list;
            private set
            {
                if (Equals(this.List, value))
                    return;

                _list = value;
                RaisePropertyChanged(nameof(List));
            }
        }
        public T Selected
        {
            get => _selected;
            set
            {
                if (Equals(_selected, value)) 
                    return;

                _selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }
    }
}
