/*
 * A transaction info section that lists amounts per description. It prints as a centered title,
 * one fixed-width row for each entry and an empty line.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    public class PosTicketVmrInfo : PosTicketTransactionInfo
    {
        public List<VmrInfo> VmrInfos { get; set; }

        public PosTicketVmrInfo() : base(TicketObjectTypes.VmrInfo, nameof(VmrInfo))
        {
        }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var printLines = new List<PrintLineBase>();
            printLines.Add(new PrintLineText { Center = new PrintObject { Text = "Vermakelijkheidsretributie" } });

            // VmrInfos must be set before printing; a null list throws here.
            VmrInfos.ForEach(info =>
            {
                // Description left-aligned in 6 characters, then "QtyxAmount" right-aligned in 8,
                // then the total right-aligned in 8. For example, Qty 2, Amount 3.5 and Total 7
                // give "  2x3.50" and "    7.00". Longer text is not cut.
                printLines.Add(new PrintLineText { Center = new PrintObject { Text = $"{info.Decription, -6}{$"{info.Qty}x{info.Amount.ToString("0.00")}", 8}{info.TotalAmount.ToString("0.00"), 8}" } });
            });

            printLines.Add(new PrintLineEmpty());
            return printLines;
        }

        public class VmrInfo
        {
            public string Decription { get; set; }
            public int Qty { get; set; }
            public decimal Amount { get; set; }
            public decimal TotalAmount { get; set; }
        }
    }
}
