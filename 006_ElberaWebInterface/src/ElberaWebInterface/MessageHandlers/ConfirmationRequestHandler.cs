/*
 * Replies to a confirmation request by serializing a ConfirmationResponse with result 1 and
 * sending it through the injected sender. It raises no event on the listener.
 */
namespace CaltaVo.MessageHandlers {
    using DeviceMessages;
    using Utils;

    public class ConfirmationRequestHandler : MessageHandlerBase
    {
        private readonly IMessageSender _messageSender;

        public ConfirmationRequestHandler(IEventNotification eventNotification, IMessageSender messageSender) : base(eventNotification)
        {
            _messageSender = messageSender;
        }

        public override bool Process(string message)
        {
            var cr = XmlSerializerHelper.Deserialize<ConfirmationRequest>(message);

            // The reply is the same whatever the request contains.
            var response = new ConfirmationResponse
            {
                result = 1
            };

            var sendMessage = XmlSerializerHelper.SerializeObject(response);
            _messageSender.Send(sendMessage);

            // Returns false even after replying, unlike the handlers that raise a completion event
            // and return true.
            return false;
        }
    }
}
