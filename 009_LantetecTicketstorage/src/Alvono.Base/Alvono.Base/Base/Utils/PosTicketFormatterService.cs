/*
 * Chooses which receipt layout builds the print lines for a ticket. The ticket type is checked
 * first and the balance-report flag second, so open-drawer and kitchen tickets never reach the
 * balance report path, even when IsBalanceReport is set.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport;
using Alvono.Base.Base.Utils.ReceiptObjects.Kitchen;
using Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Utils
{
    public static class PosTicketFormatterService
    {
        public static List<PrintLineBase> FormatPosTicket(ReceiptInfo receiptInfo)
        {
            // Opening the drawer prints nothing but the blank space from FormatEmptyLines(1).
            if((int)receiptInfo.PosTicket.TicketTypeEnum == (int)TicketTypeEnum.OpenDrawer)
                return PrintLineBase.FormatEmptyLines(1);

            if ((int)receiptInfo.PosTicket.TicketTypeEnum == (int)TicketTypeEnum.KitchenPrintOut)
                return new KitchenPrint().GetPrintLines(receiptInfo);
            
            if (!receiptInfo.IsBalanceReport)
                return new StandardPrint().GetPrintLines(receiptInfo);

            return new BalanceReportPrint().GetPrintLines(receiptInfo);
        }
    }
}
