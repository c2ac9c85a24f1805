/*
 * Implements INotifyPropertyChanged for bindable models. Setters call SetProperty, which stores
 * the value and raises PropertyChanged only when the value really changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Alvono.Base
{
    /// <summary>
    /// Base of the bindable model classes (Bindable, Customer): raises PropertyChanged for the views.
    /// </summary>
    public class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default. Returns false, with no event, when the
        /// values are equal, so setters can skip follow-up work.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Callable from outside, for example to notify a computed property; with no subscribers it
        /// does nothing.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
