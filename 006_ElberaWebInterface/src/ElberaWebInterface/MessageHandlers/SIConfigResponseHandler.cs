/*
 * A message that deserializes as SiConfigResponse is reported as a successful completion with
 * empty error text and no transaction details or sync number. True is returned only in that case.
 */
namespace CaltaVo.MessageHandlers {
    using PosMessages;
    using Utils;

    public class SIConfigResponseHandler : MessageHandlerBase
    {
        public SIConfigResponseHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var serverIdentificationConfigurationResponse = XmlSerializerHelper.Deserialize<SiConfigResponse>(message);

            if (serverIdentificationConfigurationResponse != null)
            {
                _eventNotification.TransactionCompletedNotification(true, string.Empty, null, null);
                return true;
            }
            return false;
        }
    }
}
