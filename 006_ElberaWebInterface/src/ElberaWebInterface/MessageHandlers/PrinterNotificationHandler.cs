/*
 * Splits the receipt text of a printer notification into lines and passes them to the listener.
 * Nothing is sent when neither receipt is present.
 */
namespace CaltaVo.MessageHandlers {
    using System.Collections.Generic;
    using DeviceMessages;
    using Utils;

    public class PrinterNotificationHandler : MessageHandlerBase
    {
        public PrinterNotificationHandler(IEventNotification eventNotification) : base(eventNotification)
        {
            
        }

        public override bool Process(string message)
        {
            var prinNotfication = XmlSerializerHelper.Deserialize<PrinterNotification>(message);

            List<string> print = null;
            if (prinNotfication?.cardholderReceipt != null)
            {
                // Split treats each character of Environment.NewLine as a separator and keeps
                // empty entries. With CRLF, "A\r\nB" gives A, an empty entry, then B.
                print = new List<string>(prinNotfication?.cardholderReceipt.Split(System.Environment.NewLine.ToCharArray()));
            }
            // When both receipts are present, the merchant receipt replaces the cardholder lines,
            // so only one receipt is forwarded.
            if (prinNotfication?.merchantReceipt?.Value != null)
            {
                print = new List<string>(prinNotfication?.merchantReceipt.Value.Split(System.Environment.NewLine.ToCharArray()));
            }

            if (print != null)
            {
                _eventNotification.PrinterNotification(print);
            }
            // Returns false in every case, including after printing.
            return false;
        }
    }
}
