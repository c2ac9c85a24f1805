/*
 * Drives the app-wide busy indicator by writing IsBusy and Message on the shared busy view model.
 * The BusyCallOnMainThread overloads wrap sync and async work into one generic form. That form
 * runs on the main thread through the main-thread service, setting the indicator before the work
 * and clearing it afterwards. Start, Stop and SetMessage change the view model directly and return
 * completed tasks.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// Shows the busy indicator through the shared <see cref="IBusyViewModel"/> while work runs
    /// </summary>
    public class BusyService : IBusyService
    {
        private readonly IBusyViewModel _busyViewModel;
        private readonly IMainThreadService _mainThreadService;

        public BusyService(IBusyViewModel busyViewModel, IMainThreadService mainThreadService)
        {
            _busyViewModel = busyViewModel;
            _mainThreadService = mainThreadService;
        }

        public bool IsBusy => _busyViewModel.IsBusy;

        public Task BusyCallOnMainThread(Action busyAction)
        {
            return BusyCallOnMainThread(() =>
            {
                busyAction();
                return Task.FromResult(true);
            });
        }

        public Task BusyCallOnMainThread(Func<Task> busyFunction)
        {
            return BusyCallOnMainThread(async () =>
            {
                await busyFunction();
                return true;
            });
        }

        public Task<TResult> BusyCallOnMainThread<TResult>(Func<Task<TResult>> busyFunction)
        {
            return _mainThreadService.InvokeOnMainThreadAsync(async () =>
            {
                Start();
                // Stop runs in finally, so the indicator clears even when the work throws, and the
                // exception still reaches the caller through the returned task. There is no
                // nesting count: whichever busy call finishes first clears the indicator for all.
                try
                {
                    return await busyFunction();
                }
                finally
                {
                    Stop();
                }
            });
        }

        public Task Start(string message = "", bool resetTimeOut = true)
        {
            // resetTimeOut is not used here. The default message is stored as "", while Stop
            // resets it to null.
            _busyViewModel.Message = message;
            _busyViewModel.IsBusy = true;
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            _busyViewModel.IsBusy = false;
            _busyViewModel.Message = null;
            return Task.CompletedTask;
        }

        public Task SetMessage(string message)
        {
            _busyViewModel.Message = message;
            return Task.CompletedTask;
        }
    }
}
