/*
 * Base classes for the app's view models. ViewModelBase holds a busy flag, location and user name,
 * each set through BindableBase's SetProperty, plus overridable InitializeAsync and
 * CanNavigateAsync hooks with do-nothing defaults. The navigation service calls InitializeAsync
 * after placing a page, or before pushing a modal one. BaseDataViewModel adds one bindable Data
 * value of type T.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base;
using Alvono.Forms.Interfaces;
using Xamarin.Forms;

namespace Alvono.Forms.ViewModels.Base
{
    public abstract class ViewModelBase : BindableBase, IViewModelBase
    {
        private bool _isBusy;
        private string _location;
        private string _userName;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task<bool> CanNavigateAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Posts the action to the UI thread and returns at once, without waiting for it to run.
        /// </summary>
        protected void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }

    public abstract class BaseDataViewModel<T> : ViewModelBase
    {
        private T _data;

        public T Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }
    }
}
