/*
 * Formats the main body of a standard receipt: sale lines first, then any EFT admin lines, then a
 * total line, then every other ticket object. For copies the body is read from the original
 * ticket, and order info falls back to the original when the current ticket has none. Sale lines
 * are removed from the remaining objects so they are not printed twice, and empty text lines are
 * dropped at the end.
 */
using Alvono.Base.Base.DataCollectingReport.PrintObjects;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Base.Logging;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.Base.Shared.Base;
using Alvono.Base.Base.Shared.Dtos.BusinessLogicSettings;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PosTicket.SubItems;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.ReceiptObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class StandardBodyPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var orderInfo = receiptInfo.PosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();
            var printCopy = receiptInfo.PosTicket.GetFirstOfType<PosTicketPrintCopy>();
            // Order info is passed only to the non-sale objects; sale lines are formatted with
            // null in its place.
            if (orderInfo == null && receiptInfo.IsCopy)
                orderInfo = printCopy.OriginalPosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();

            var posTicketObject = receiptInfo.IsCopy ? printCopy.OriginalPosTicket : receiptInfo.PosTicket;

            var printLines = new List<PrintLineBase>();

            var objectsToPrint = new List<PosTicketObject>();
            objectsToPrint.AddRange(posTicketObject.Objects);

            var saleLines = posTicketObject.GetObjectsOfType<PosTicketItemSale>().ToList();

            printLines.AddRange(saleLines.SelectMany(saleLine => FormatObject(saleLine, null, receiptInfo)));

            // EFT admin lines always come from the current ticket, even when printing a copy.
            var eftAdmin = receiptInfo.PosTicket.GetFirstOfType<PosTicketEftAdmin>();
            if (eftAdmin != null)
            {
                printLines.AddRange(eftAdmin.GetPrintLines(receiptInfo));
            }

            var printTotalContent = FormatTotalContent(saleLines ,receiptInfo);
            if (printTotalContent != null)
            {
                printLines.AddRange(printTotalContent);
            }

            // Removes the sale lines already formatted above so the pass over the other objects
            // does not repeat them.
            objectsToPrint.RemoveAll(x => saleLines.Contains(x));

            printLines.AddRange(objectsToPrint.SelectMany(line => FormatObject(line, orderInfo, receiptInfo)).ToList());

            // Drops text lines flagged IsEmpty that the formatters may have produced.
            printLines.RemoveAll(x => x is PrintLineText lineText && lineText.IsEmpty);

            return printLines;
        }

        /// <summary>
        /// Returns null when no counted sale line has a ContentType, and the caller then prints no
        /// total. Otherwise it sums Content × Qty over sale lines that are neither returned nor
        /// refunded. For example, lines of 2.50 × 2 and 1.00 × 1 give "Total 6.00" plus the
        /// currency.
        /// </summary>
        private List<PrintLineBase> FormatTotalContent(List<PosTicketItemSale> saleLines,
            ReceiptInfo receiptInfo)
        {
            var notReturnedNotRefunded = saleLines.Where(sl => !sl.Returned && !sl.Refunded);

            // The currency is taken from the last counted sale line with a non-empty ContentType;
            // the other lines' types are not compared with it.
            var currency = notReturnedNotRefunded.LastOrDefault(sl => !string.IsNullOrEmpty(sl.ContentType))
                ?.ContentType;

            var totalForReceipt =
                notReturnedNotRefunded.Sum(sl => sl.Content * sl.Qty);


            if (currency == null)
                return null;

            return PrintLineText.FormatLeft($"{receiptInfo.Translate("Total")} {totalForReceipt:0.00} {currency}");
        }
    }
}
