/*
 * Ticks once a second per tracked session and compares the time since the last input with
 * TimeoutSeconds plus CountdownSeconds. ExtendSession resets that clock, and EndTrackSession stops
 * it. A session counter lets an earlier timer stop on its next tick once a newer session starts or
 * the session ends.
 */
using System;
using Alvono.Base;
using Lantetec.SelfCheckout.ViewModels;
using Xamarin.Forms;

namespace Lantetec.SelfCheckout
{
    /// <summary>The kiosk's inactivity time-out: once a sale is tracked, no input for <see cref="TimeoutSeconds"/> shows the
    /// SessionExpiredPanel, which counts <see cref="Seconds"/> down; Continue extends the session, no answer cancels the
    /// current owner's sale (its CancelCommand: sale stopped, home).</summary>
    public class SessionManager : BindableBase
    {
        private SelfCheckoutViewModel _owner;
        private DateTime _lastInput;
        private int _seconds;
        private bool _isSessionExpiring;
        private int _session;

        public int TimeoutSeconds { get; set; } = 60;

        public int CountdownSeconds { get; set; } = 30;

        public bool IsRunning { get; private set; }

        public bool IsSessionExpiring
        {
            get => _isSessionExpiring;
            set => SetProperty(ref _isSessionExpiring, value);
        }

        public int Seconds
        {
            get => _seconds;
            private set => SetProperty(ref _seconds, value);
        }

        public void SetCurrentOwner(SelfCheckoutViewModel owner) => _owner = owner;

        public void StartTrackSession()
        {
            IsRunning = true;
            IsSessionExpiring = false;
            _lastInput = DateTime.UtcNow;
            var session = ++_session;
            // Returning false stops Device.StartTimer from repeating; a tick from a replaced or
            // ended session fails the counter check and stops without calling Tick.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => session == _session && Tick());
        }

        public void ExtendSession()
        {
            _lastInput = DateTime.UtcNow;
            IsSessionExpiring = false;
        }

        public void EndTrackSession()
        {
            IsRunning = false;
            IsSessionExpiring = false;
            _session++;
        }

        private bool Tick()
        {
            // With the defaults 60 and 30, left is 20 at 70 seconds after input, so the panel
            // shows 20. Before 60 seconds, left is above 30 and nothing shows.
            var left = TimeoutSeconds + CountdownSeconds - (int)(DateTime.UtcNow - _lastInput).TotalSeconds;
            if (left > CountdownSeconds)
            {
                IsSessionExpiring = false;
                return true;
            }
            Seconds = Math.Max(left, 0);
            IsSessionExpiring = true;
            if (left > 0)
            {
                return true;
            }
            // The session is ended before the owner's cancel runs, so IsRunning is false and the
            // panel is hidden when the owner reacts.
            EndTrackSession();
            _owner?.CancelCommand?.Execute(null);
            return false;
        }
    }
}
