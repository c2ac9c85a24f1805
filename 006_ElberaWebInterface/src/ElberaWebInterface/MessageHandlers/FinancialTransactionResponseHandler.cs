/*
 * Reports the outcome of a financial transaction response. A trxResult of 0 gives a success event
 * and any other value gives a failure, but both carry an empty error text, the mapped card details
 * and the sync number. Any exception during deserialization, mapping or notification is caught and
 * written to Trace, and false is then returned, as it is when deserialization yields null.
 */
namespace CaltaVo.MessageHandlers {
    using System;
    using System.Diagnostics;
    using Domain;
    using PosMessages;
    using Utils;

    public class FinancialTransactionResponseHandler : MessageHandlerBase
    {
        public FinancialTransactionResponseHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            try
            {
                var finRes = XmlSerializerHelper.Deserialize<FinancialTrxResponse>(message);

                if (finRes != null)
                {
                    // For example, trxResult 0 reports success, while 3 reports failure with the
                    // same details.
                    if (finRes.trxResult == 0)
                    {
                        _eventNotification.TransactionCompletedNotification(true, string.Empty, Map(finRes),
                            finRes.trxSyncNumber);
                    }
                    else
                    {
                        _eventNotification.TransactionCompletedNotification(false, string.Empty, Map(finRes), finRes.trxSyncNumber);

                    }

                    // Returns true for both outcomes. Only a null result or an exception gives
                    // false.
                    return true;
                }
            } catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Copies the fields one to one; ep2TrmId fills TrmId and acquirerId fills AquirerId.
        /// </summary>
        private TransactionInfo Map(FinancialTrxResponse res)
        {
            return new TransactionInfo
            {
                AquirerId = res.acquirerId,
                CardAppId = res.cardAppId,
                CardAppLabel = res.cardAppLabel,
                CardExpDate = res.cardExpDate,
                CardNumber = res.cardNumber,
                EP2AuthCode = res.ep2AuthCode,
                TrmId = res.ep2TrmId
            };
        }
    }
}
