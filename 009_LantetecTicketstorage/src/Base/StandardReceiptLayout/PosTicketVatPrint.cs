/*
 * Prints the VAT section for the ticket given to the constructor, not the one in receiptInfo. It
 * prints any VMR info first, then a three-column tax table with a header row and one row per tax
 * entry. The column widths are derived from the print width so that header and rows span the same
 * total.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class PosTicketVatPrint : ReceiptObject
    {
        /// <summary>
        /// The ticket is fixed at construction, and GetPrintLines reads tax and VMR objects only
        /// from it.
        /// </summary>
        private readonly PosTicket.Base.PosTicket _posTicket;

        public PosTicketVatPrint(PosTicket.Base.PosTicket posTicket)
        {
            _posTicket = posTicket;
        }

        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var printLines = new List<PrintLineBase>();

            var taxesInfos = _posTicket.GetObjectsOfType<PosTicketTaxInfo>().ToList();
            // Only the first VMR info object is printed, and it is skipped when there is none.
            var vmrInfo = _posTicket.GetObjectsOfType<PosTicketVmrInfo>().FirstOrDefault();

            if (vmrInfo != null)
            {
                printLines.AddRange(FormatPosTicketVmrInfo(vmrInfo, receiptInfo));
            }

            if (taxesInfos != null && taxesInfos.Any())
            {
                // The rate and exclusive columns take 26% and 37% of the width, truncated, and VAT
                // takes the rest. At 42 characters that gives 10, 15 and 17.
                var rateColumnWidth = (int)(receiptInfo.PrintWidthInChars * 0.26);
                var exclusiveColumnWidth = (int)(receiptInfo.PrintWidthInChars * 0.37);
                var vatColumnWidth = receiptInfo.PrintWidthInChars - (rateColumnWidth + exclusiveColumnWidth);
                var columnHeaderFormat = $"{{0,-{rateColumnWidth}}}{{1,{exclusiveColumnWidth}}}{{2,{vatColumnWidth}}}";
                // The header left-aligns the rate, while rows right-align all three columns. The
                // row's rate column is 2 narrower and the other two are 1 wider each, keeping the
                // same total, e.g. {0,8}{1,16}{2,18} at width 42.
                var lineFormat = $"{{0,{rateColumnWidth-2}}}{{1,{exclusiveColumnWidth + 1}}}{{2,{vatColumnWidth + 1}}}";
                printLines.Add(new PrintLineText()
                {
                    Center = new PrintObject { Text = string.Format(columnHeaderFormat, receiptInfo.Translate("Rate") ?? "", receiptInfo.Translate("Exclusive") ?? "", receiptInfo.Translate("VAT") ?? "") }
                });
                // Each tax entry is formatted by FormatVATLine using the row format.
                taxesInfos.ForEach(x => printLines.AddRange(FormatVATLine(x, lineFormat)));
            }

            return printLines;
        }
    }
}
