/*
 * Handles a final balance response. When the helper returns a BeFinalBalanceResponse, it reports a
 * successful completion carrying only that response's sync number, with no transaction details,
 * and returns true; a null result returns false.
 */
namespace CaltaVo.MessageHandlers {
    using CaltaVo.PosMessages;
    using CaltaVo.Utils;

    public class BEFinalBalanceResponseHandler : MessageHandlerBase
    {

        public BEFinalBalanceResponseHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var fin = XmlSerializerHelper.Deserialize<BeFinalBalanceResponse>(message);

            if (fin != null)
            {
                _eventNotification.TransactionCompletedNotification(true, string.Empty, null, fin.trxSyncNumber);
                return true;

            }
            return false;
        }
    }
}
