/*
 * A message that deserializes as a PingResponse is reported as a successful completion with empty
 * error text and no details or sync number, and true is returned. Otherwise false is returned.
 */
namespace CaltaVo.MessageHandlers {
    using PosMessages;
    using Utils;

    public class PingResponseHandler: MessageHandlerBase
    {
        public PingResponseHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var ping = XmlSerializerHelper.Deserialize<PingResponse>(message);
            if (ping != null)
            {
                _eventNotification.TransactionCompletedNotification(true, string.Empty, null, null);
                return true;
            }
            return false;
        }
    }
}
