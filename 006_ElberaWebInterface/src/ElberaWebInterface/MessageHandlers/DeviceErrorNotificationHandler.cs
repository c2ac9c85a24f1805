/*
 * Turns a device error notification into a failed completion with no details or sync number. The
 * error text is the code followed directly by the text, so code 05 and text Declined become
 * 05Declined.
 */
namespace CaltaVo.MessageHandlers {
    using Messages;
    using Utils;

    public class DeviceErrorNotificationHandler : MessageHandlerBase
    {
        public DeviceErrorNotificationHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var error = XmlSerializerHelper.Deserialize<DeviceErrorNotification>(message);

            if (error != null)
            {
                _eventNotification.TransactionCompletedNotification(false, $"{error.ErrorCode}{error.ErrorText}", null, null);
                return true;
            }
            return false;
        }
    }
}
