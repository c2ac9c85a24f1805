using Lantetec.Domain.Enums;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>
    /// The data argument is an untyped object, so each handler has to cast it according to the
    /// AppEvent received.
    /// </summary>
    public interface IAppMessageReceiver
    {
        /// <summary>
        /// Method to handle received message from subscribed target named AppMessageTarget
        /// </summary>
        /// <param name="appMessage">The message</param>
        /// <param name="data">The message data in an object</param>
        void Handle(AppEvent appMessage, object data);
    }
}
