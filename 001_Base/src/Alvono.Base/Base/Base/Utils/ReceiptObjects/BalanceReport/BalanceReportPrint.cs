/*
 * Builds the print lines for a balance (cash count) report. If the ticket's first
 * PosTicketBalanceReport carries a SWEBalanceReport, the whole job goes to SweTicketBalanceReport
 * and none of the layout below is used. Otherwise it prints a title, then company, date, user,
 * location and device lines, and a shift line in per-shift mode. The body comes from
 * StandardBalanceReport, followed by trailing blank lines.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport
{
    public class BalanceReportPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var balanceReportInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketBalanceReport>();
            // The null-conditional means a ticket without any balance report object also falls
            // through to the standard layout.
            if (balanceReportInfo?.SWEBalanceReport != null)
            {
                var sweReport = new SweTicketBalanceReport();
                return sweReport.GetPrintLines(receiptInfo);
            }

            var printContent = new List<PrintLineBase>();
            // Falls back to a default PosTicketDeviceInfo, so the device line still prints its
            // label when the ticket has no device info.
            var deviceInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketDeviceInfo>() ?? new PosTicketDeviceInfo();
            printContent.AddRange(PrintLineText.FormatCenter($"{GetCashcountName(receiptInfo.PosTicket.TicketTypeEnum) ?? ""}"));
            printContent.AddRange(PrintLineBase.FormatEmptyLines(1));
            printContent.AddRange(PrintLineText.FormatLeft(receiptInfo.CompanyName));
            // Prints day, abbreviated month and four-digit year, then two spaces and 24-hour time
            // with seconds.
            printContent.AddRange(PrintLineText.FormatLeft(string.Format("{0}: {1:dd MMM yyyy  HH:mm:ss}", receiptInfo.Translate("Date"), receiptInfo.PosTicket.TransactionDate)));
            printContent.AddRange(PrintLineText.FormatLeft(receiptInfo.Translate("User") + ": " + receiptInfo.PosTicket.UserName));
            printContent.AddRange(PrintLineText.FormatLeft(receiptInfo.Translate("Location") + ": " + receiptInfo.LocationName));
            printContent.AddRange(PrintLineText.FormatLeft(receiptInfo.Translate("Device") + ": " + deviceInfo?.DeviceName));


            // The shift id is printed only in PerShift cash count mode; in other modes the report
            // has no shift line.
            if (receiptInfo.CashcountMode == CashcountModeEnum.PerShift)
            {
                printContent.AddRange(PrintLineText.FormatLeft(string.Format("{0}: {1}", receiptInfo.Translate("Shift"), receiptInfo.ShiftId)));
            }
            printContent.AddRange(PrintLineBase.FormatEmptyLines(1));
            printContent.AddRange(new StandardBalanceReport().GetPrintLines(receiptInfo));
            printContent.AddRange(PrintLineBase.FormatEmptyLines(4));
            // Four blank lines are added above and two more here, so the report ends with six
            // blank lines.
            return printContent.Concat(PrintLineBase.FormatEmptyLines(2)).ToList();
        }

        /// <summary>
        /// The three balance ticket types get fixed titles; any other type prints its enum name
        /// between asterisks, so TicketTypeEnum.KitchenPrint would give "* KitchenPrint *".
        /// </summary>
        public string GetCashcountName (TicketTypeEnum ticketType)
        {
            switch (ticketType)
            {
                case TicketTypeEnum.BalanceSignOn:
                    return "* BALANCE SIGN ON *";
                case TicketTypeEnum.BalanceSignOff:
                    return "* BALANCE SIGN OFF *";
                case TicketTypeEnum.BalanceCheck:
                    return "* BALANCE CHECK *";
                default:
                    return $"* {ticketType} *";

            }
        }
    }

}
