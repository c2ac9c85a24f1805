/*
 * Runs a pin pad payment transaction inside a progress dialog and keeps that dialog open until a
 * derived class settles the shared Completion source. StartTransactionWithDialog creates a fresh
 * Completion, runs the transaction delegate, then awaits Completion.Task, so the dialog closes
 * only after a subclass completes it. ShowButton changes the dialog view model stored by the most
 * recent StartTransactionWithDialog call.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services
{
    public abstract class BasePinPadService
    {
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly IBusyService _busyService;
        private readonly ICommandFactory _commandFactory;

        public BasePinPadService(IDialogService dialogService,
            ILocalizer localizer, IBusyService busyService, ICommandFactory commandFactory)
        {
            _dialogService = dialogService;
            _localizer = localizer;
            _busyService = busyService;
            _commandFactory = commandFactory;
        }

        /// <summary>
        /// Replaced on every StartTransactionWithDialog call, so derived classes must complete this
        /// instance or the progress dialog stays open.
        /// </summary>
        protected TaskCompletionSource<EftPaymentResult> Completion { get; set; }

        /// <summary>
        /// Assigned only in StartTransactionWithDialog, so ShowButton needs that call to have run
        /// first.
        /// </summary>
        private MessagePopupDialogViewModel _progress;

        protected async Task StartTransactionWithDialog(Func<Task> transaction, Action cancel = null)
        {
            var showCancelButton = false;
            string cancelText = null;
            ICommand cancelCommand = null;
            // The cancel button, its text and its command are set only when a cancel callback is
            // supplied.
            if (cancel != null)
            {
                showCancelButton = true;
                cancelText = _localizer.Translate("Cancel");
                cancelCommand = _commandFactory.CreateCommand<BasePinPadService>("Cancel", () => cancel());
            }

            await _dialogService.WithProgress(async () =>
            {
                Completion = new TaskCompletionSource<EftPaymentResult>();
                await transaction();
                await Completion.Task;
            }, _progress = new MessagePopupDialogViewModel(_localizer) { Message = _localizer.Translate("InProgressDot"), ShowButton = showCancelButton, ButtonText = cancelText, ButtonCommand = cancelCommand });
        }

        protected async Task SetMessage(string message)
        {
            await _busyService.SetMessage(message);
        }

        protected Task ShowButton(bool show)
        {
            _progress.ShowButton = show;
            return Task.CompletedTask;
        }
    }
}
