/*
 * Base view model for the self-checkout screens. It registers itself as the session manager's
 * current owner and exposes a Sale plus two commands that react to session expiry. Cancel asks the
 * cart service to stop the current sale; only if that succeeds does it end session tracking and
 * return home. Continue clears the expiring flag and extends the session. Subclasses supply the
 * Sale that Cancel acts on.
 */
using Alvono.Forms;
using Alvono.Forms.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.ViewModels.Base;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.SaleServices;
using System.Windows.Input;

namespace Lantetec.SelfCheckout.ViewModels
{
    public class SelfCheckoutViewModel : ViewModelBase
    {
        private Sale sale;
        private ICommand cancelCommand;
        private ICommand continueCommand;

        public SelfCheckoutViewModel(
            INavigationService navigationService,
            IGlobalState globalState,
            SessionManager sessionManager,
            CommandFactory commandFactory,
            CartService cartService)
        {
            this.SessionManager = sessionManager;
            // This runs in the constructor, so every derived view model becomes the session owner
            // as soon as it is created.
            this.SessionManager.SetCurrentOwner(this);

            this.CancelCommand = commandFactory.CreateCommand<SaleViewModel>(
                "Cancel",
                async () =>
                {
                    // Sale is read when the command runs, not when it is built, so the sale a
                    // subclass assigns later is the one that gets stopped.
                    if (await cartService.StopSale(Sale, false))
                    {
                        this.SessionManager.EndTrackSession();
                        await navigationService.NavigateHome(globalState);
                    }
                });

            this.ContinueCommand = commandFactory.CreateCommand<SaleViewModel>(
                "Continue",
                () =>
                {
                    sessionManager.IsSessionExpiring = false;
                    this.SessionManager.ExtendSession();
                });
        }

        public Sale Sale
        {
            get { return sale; }
            set
            {
                // Assigning the same or an equal sale again raises no notification.
                if (Equals(sale, value))
                {
                    return;
                }
                sale = value;
                RaisePropertyChanged(nameof(Sale));
            }
        }

        public SessionManager SessionManager { get; }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set
            {
                if (Equals(cancelCommand, value))
                {
                    return;
                }
                cancelCommand = value;
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        public ICommand ContinueCommand
        {
            get { return continueCommand; }
            set
            {
                if (Equals(continueCommand, value))
                {
                    return;
                }
                continueCommand = value;
                RaisePropertyChanged(nameof(ContinueCommand));
            }
        }
    }
}
