/*
 * Handles the reversal response message: when it parses as a ReversalResponse, a successful
 * transaction completion is reported with empty text and no further data, and true is returned;
 * otherwise false.
 */
namespace CaltaVo.MessageHandlers {
    using PosMessages;
    using Utils;

    public class ReversalResponseHandler : MessageHandlerBase
    {
        public ReversalResponseHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var reversal = XmlSerializerHelper.Deserialize<ReversalResponse>(message);
            if (reversal != null)
            {
                _eventNotification.TransactionCompletedNotification(true, string.Empty, null, null);
                return true;
            }
            return false;
        }
    }
}
