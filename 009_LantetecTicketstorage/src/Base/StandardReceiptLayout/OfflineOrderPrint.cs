/*
 * Prints an offline order section: a voucher block with barcode, reference and reseller, then each
 * sold item with its line price and a "Total n items" line, then the ticket total, each payment
 * and a trailing blank line. Order info comes from GetOrderInfoAndCopyTicket. For a copy receipt,
 * payments, total and item sales are read from the original ticket in its second item instead of
 * the current ticket. FormatPosTicketOfflineOrder uses the print width to decide when an item
 * description is split across lines.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class OfflineOrderPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();

            List<PosTicketPayment> posTicketPayments;
            PosTicketTotal posTicketTotal;
            List<PosTicketItemSale> itemSales;
            var oderInfoCopyTicket = GetOrderInfoAndCopyTicket(receiptInfo);
            // On a copy, Item2.OriginalPosTicket is the source, so the reprint shows the original
            // sale's figures. First() throws if the chosen ticket has no PosTicketTotal.
            if (receiptInfo.IsCopy)
            {
                posTicketPayments = oderInfoCopyTicket.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketPayment>().ToList();
                posTicketTotal = oderInfoCopyTicket.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketTotal>().First();
                itemSales = oderInfoCopyTicket.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketItemSale>().ToList();
            }
            else
            {
                posTicketPayments = receiptInfo.PosTicket.GetObjectsOfType<PosTicketPayment>().ToList();
                posTicketTotal = receiptInfo.PosTicket.GetObjectsOfType<PosTicketTotal>().First();
                itemSales = receiptInfo.PosTicket.GetObjectsOfType<PosTicketItemSale>().ToList();
            }
            
            receipt.AddRange(FormatPosTicketOfflineOrder(oderInfoCopyTicket.Item1,
                itemSales, posTicketTotal, receiptInfo.PrintWidthInChars));

            // The total appears twice: once inside the voucher block as a "Total n items" line,
            // and again here through the shared FormatPosTicketTotal.
            receipt.AddRange(FormatPosTicketTotal(posTicketTotal, receiptInfo));

            // Each payment is formatted with the same order info passed along.
            posTicketPayments.ForEach(p =>
            {
                receipt.AddRange(FormatObject(p, oderInfoCopyTicket.Item1, receiptInfo));
            });

            receipt.AddRange(PrintLineBase.FormatEmptyLines(1));

            return receipt;
        }

        /// <summary>
        /// This voucher block shows OrderBarcode after "Voucher: #" and prints OrderReference on
        /// its own line below it.
        /// </summary>
        public List<PrintLineBase> FormatPosTicketOfflineOrder(PosTicketOrderInfo orderInfo, List<PosTicketItemSale> itemSales, PosTicketTotal posTicketTotal, int printWidthInChars)
        {
            var receipt = new List<PrintLineBase>();

            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));
            receipt.Add(PrintLineText.CreateLeft("Voucher: #" + orderInfo.OrderBarcode));
            receipt.Add(PrintLineText.CreateLeft(orderInfo.OrderReference));
            receipt.Add(PrintLineBase.EmptyLines());
            receipt.Add(PrintLineText.CreateLeft($"Reseller Id: {orderInfo.ResellerId}"));
            receipt.Add(PrintLineText.CreateLeft(orderInfo.ResellerName ?? ""));
            receipt.Add(PrintLineBase.EmptyLines());


            foreach (var x in itemSales)
            {
                // The line price is quantity times unit price to two decimals, e.g. 3 × 12.5 gives
                // "37.50".
                var itemPrice = (x.Qty * x.Price).ToString("0.00");
                string[] itemSaleDescription = null;

                // The description is split only when it plus the price would exceed the width.
                // Split(' ', n) cuts at spaces into at most n pieces, where n = width − price
                // length + 1. With width 32 and a five-character price, that allows up to 28
                // pieces, one per printed line.
                if ((x.ItemDescription.Length + itemPrice.Length) > printWidthInChars)
                {
                    itemSaleDescription = x.ItemDescription.Split(' ', printWidthInChars - itemPrice.Length + 1);
                }
                else
                {
                    itemSaleDescription = new[] { x.ItemDescription };
                }
                
                // The price goes on the right of the first description line only. Continuation
                // lines get an empty right side.
                var firstLine = true;
                foreach(var item in itemSaleDescription)
                {
                    receipt.Add(new PrintLineText()
                    {
                        Left = new PrintObject { Text = item },
                        Right = new PrintObject { Text = firstLine ? itemPrice : "" }
                    });
                    firstLine = false;
                }

                // The variant line appends the timeslot, when present, with a leading space in
                // day, month-name and hour:minute form.
                receipt.Add(PrintLineText.CreateLeft(x.VariantDescription + (x.TicketDetails.Timeslot.HasValue
                    ? x.TicketDetails.Timeslot.Value.ToString(" dd MMMM HH:mm")
                    : "")));
                // Shows the quantity with no decimals, then the unit price, e.g. "  3x12.50".
                receipt.Add(PrintLineText.CreateLeft("  " + x.Qty.ToString("0") + "x" + x.Price.ToString("0.00")));
                receipt.Add(PrintLineBase.EmptyLines());
            }


            // The singular "item" is used only when TotalQty is exactly 1. These labels are fixed
            // English and are not passed through Translate.
            receipt.Add(FormatBalanceReportField("Total " + posTicketTotal.TotalQty.ToString("0") + " " + (posTicketTotal.TotalQty == 1 ? "item" : "items"), posTicketTotal.TotalAmount));
            
            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));

            return receipt;
        }
    }
}
