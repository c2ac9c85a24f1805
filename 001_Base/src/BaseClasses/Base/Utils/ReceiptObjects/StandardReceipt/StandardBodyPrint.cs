/*
 * Builds the standard receipt body from the ticket being printed, or from the original ticket when
 * printing a copy. Item sales come first, then the current ticket's EFT admin lines, then a
 * content total. Every other ticket object follows in ticket order, formatted with the order info,
 * and empty text lines are removed at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class StandardBodyPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var orderInfo = receiptInfo.PosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();
            var copyTicket = receiptInfo.PosTicket.GetFirstOfType<PosTicketPrintCopy>();

            // copyTicket must be present whenever IsCopy is set, since it is dereferenced here and
            // below without a check.
            if (orderInfo == null && receiptInfo.IsCopy)
            {
                orderInfo = copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();
            }
            
            var posTicket = receiptInfo.IsCopy ? copyTicket.OriginalPosTicket : receiptInfo.PosTicket;

            var printLines = new List<PrintLineBase>();
            
            var posTicketObjects = new List<PosTicketObject>();
            posTicketObjects.AddRange(posTicket.Objects);
 
            var saleLines = posTicket.GetObjectsOfType<PosTicketItemSale>().ToList();
            
            printLines.AddRange(saleLines.SelectMany(saleLine => FormatObject(saleLine, null, receiptInfo)));
            var eftAdmin = receiptInfo.PosTicket.GetFirstOfType<PosTicketEftAdmin>();
            if (eftAdmin != null)
            {
                printLines.AddRange(eftAdmin.GetPrintLines(receiptInfo));
            }
            var totalContent = FormatTotalContent(saleLines, receiptInfo);
            if (totalContent != null)
            {
                printLines.AddRange(totalContent);
            }
            // This works on a separate list, so removing the already printed sale lines leaves
            // posTicket.Objects untouched.
            posTicketObjects.RemoveAll(x => saleLines.Contains(x));
            
            printLines.AddRange(posTicketObjects.SelectMany(line => FormatObject(line, orderInfo, receiptInfo)).ToList());
            // Any text line reporting IsEmpty is dropped, whichever section produced it.
            printLines.RemoveAll(x => x is PrintLineText pl && pl.IsEmpty);

            return printLines;
        }
        
        /// <summary>
        /// Sums Content × Qty over lines that are neither returned nor refunded, labelled with the
        /// content type of the last such line that has one. It returns null, so nothing prints,
        /// when no such line has a content type. Example: 0.33 × 2 plus 0.5 × 1 give "Total 1.16"
        /// followed by the type.
        /// </summary>
        private List<PrintLineBase> FormatTotalContent(List<PosTicketItemSale> saleLines, ReceiptInfo receiptInfo)
        {
            var contentType = saleLines.Where(sl => (!sl.Returned && !sl.Refunded) && !string.IsNullOrEmpty(sl.ContentType)).LastOrDefault()?.ContentType;
            var totalContent = saleLines.Where(sl => (!sl.Returned && !sl.Refunded)).Sum(sl => (sl.Content * sl.Qty));

            if (contentType == null)
            {
                return null;
            }
            
            return PrintLineText.FormatLeft($"{receiptInfo.Translate("Total")} {totalContent:0.00} {contentType}");
        }
    }
}
