/*
 * Handles the ErrorNotification type from PosMessages the same way: a non-null result becomes a
 * failed completion whose text is errorCode joined directly to errorText, and true is returned.
 */
namespace CaltaVo.MessageHandlers {
    using PosMessages;
    using Utils;

    public class ErrorNotificationHandler : MessageHandlerBase
    {
        public ErrorNotificationHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var error = XmlSerializerHelper.Deserialize<ErrorNotification>(message);

            if (error != null)
            {
                _eventNotification.TransactionCompletedNotification(false, $"{error.errorCode}{error.errorText}", null, null);
                return true;
            }
            return false;
        }
    }
}
