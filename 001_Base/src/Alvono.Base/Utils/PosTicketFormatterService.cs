/*
 * Picks the print layout for a receipt and returns its lines, checking the ticket type first and
 * the balance-report flag only after that.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport;
using Alvono.Base.Base.Utils.ReceiptObjects.Kitchen;
using Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Utils
{
    public static class PosTicketFormatterService
    {
        public static List<PrintLineBase> FormatPosTicket(ReceiptInfo receiptInfo)
        {
            // A ticket that was already printed as a preview yields just one empty line.
            if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.TicketPreviewPrinted)
            {
                return PrintLineBase.FormatEmptyLines(1);
            }

            if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.KitchenPrint)
            {
                return new KitchenPrint().GetPrintLines(receiptInfo);
            }

            // Because the kitchen check runs first, a kitchen ticket is never routed to the
            // balance report, even when IsBalanceReport is set.
            if (!receiptInfo.IsBalanceReport)
            {
                return new StandardPrint().GetPrintLines(receiptInfo);
            }

            return new BalanceReportPrint().GetPrintLines(receiptInfo);
        }
    }
}
