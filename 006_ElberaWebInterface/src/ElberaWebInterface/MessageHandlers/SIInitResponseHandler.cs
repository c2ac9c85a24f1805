/*
 * A message that deserializes as SiInitResponse is reported as a successful completion with no
 * error text, details or sync number, and true is returned; otherwise false.
 */
namespace CaltaVo.MessageHandlers {
    using PosMessages;
    using Utils;

    public class SIInitResponseHandler: MessageHandlerBase
    {
        public SIInitResponseHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var siOnline = XmlSerializerHelper.Deserialize<SiInitResponse>(message);
            if (siOnline != null)
            {
                _eventNotification.TransactionCompletedNotification(true, string.Empty, null, null);
                return true;
            }
            return false;
        }
    }
}
