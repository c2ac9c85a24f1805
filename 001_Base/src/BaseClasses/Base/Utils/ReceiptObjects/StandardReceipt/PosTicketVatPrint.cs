/*
 * Prints VAT information for the ticket given to the constructor, not the one in ReceiptInfo. The
 * VMR block comes first when that ticket has one. Then, when tax infos exist, a heading row is
 * printed and one line per tax info is formatted through FormatVATLine.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class PosTicketVatPrint : ReceiptObject
    {
        private readonly Alvono.Base.PosTicket.Base.PosTicket _posTicket;

        public PosTicketVatPrint(Alvono.Base.PosTicket.Base.PosTicket posTicket)
        {
            _posTicket = posTicket;
        }

        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var printLines = new List<PrintLineBase>();
            
            var posTicketTaxInfos = _posTicket.GetObjectsOfType<PosTicketTaxInfo>().ToList();
            var posTicketVmrInfo = _posTicket.GetObjectsOfType<PosTicketVmrInfo>().FirstOrDefault();

            if (posTicketVmrInfo != null)
            {
                printLines.AddRange(FormatPosTicketVmrInfo(posTicketVmrInfo, receiptInfo));
            }

            if (posTicketTaxInfos != null && posTicketTaxInfos.Any() )
            {
                // Columns take 26% and 37% of the print width, truncated, and the VAT column gets
                // the rest, so the three always fill the full width. Example: width 40 gives 10,
                // 14 and 16.
                var rateWidth = (int) (receiptInfo.PrintWidthInChars * 0.26);
                var incVatWidth = (int) (receiptInfo.PrintWidthInChars * 0.37);
                var vatWidth = receiptInfo.PrintWidthInChars - (rateWidth + incVatWidth);
                var headingsLineFormat = $"{{0,-{rateWidth}}}{{1,{incVatWidth}}}{{2,{vatWidth}}}";
                // Data rows move two characters from the rate column to the other two, e.g.
                // {0,8}{1,15}{2,17} for width 40, keeping the same total width.
                var lineFormat = $"{{0,{rateWidth - 2}}}{{1,{incVatWidth + 1}}}{{2,{vatWidth + 1}}}";
                
                printLines.Add(new PrintLineText()
                {
                    Center = new PrintObject()
                    {
                        Text = string.Format(headingsLineFormat, receiptInfo.Translate("Rate") ?? "", receiptInfo.Translate("Exclusive") ?? "", receiptInfo.Translate("VAT") ?? "")
                    }
                });
                
                posTicketTaxInfos.ForEach(x =>
                {
                    printLines.AddRange(FormatVATLine(x, lineFormat));
                });
            }

            return printLines;
        }
    }
}
