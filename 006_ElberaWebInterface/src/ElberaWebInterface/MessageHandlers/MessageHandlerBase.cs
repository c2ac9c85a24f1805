/*
 * Common base for the handlers. It keeps the listener passed at construction, and each subclass's
 * Process handles one raw XML message.
 */
namespace CaltaVo.MessageHandlers {
    public abstract class MessageHandlerBase
    {
        protected IEventNotification _eventNotification;

        public MessageHandlerBase(IEventNotification eventNotification)
        {
            _eventNotification = eventNotification;
        }

        public abstract bool Process(string message);
    }
}
