/*
 * Prints an online order section: a voucher header, the order's barcodes grouped into priced lines
 * and a "Total n items" line, then the ticket's other item sales, an overall total, each payment
 * and a blank line. As with the offline layout, a copy receipt reads item sales, payments and
 * total from the original ticket in the second item returned by GetOrderInfoAndCopyTicket. The
 * overall quantity adds the barcode count from the order info to the quantities of the remaining
 * item sales.
 */
using System;
using System.Linq;
using Alvono.Base.Base.PrintObjects;
using System.Collections.Generic;
using Alvono.Base.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class OnlineOrderPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();
            var oderInfoCopyTicket = GetOrderInfoAndCopyTicket(receiptInfo);
            
            // Item sales whose Description equals the order reference are dropped, so only other
            // items on the ticket are listed after the voucher block.
            var itemSales = (receiptInfo.IsCopy? 
                oderInfoCopyTicket.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.Description != oderInfoCopyTicket.Item1.OrderReference): 
                    receiptInfo.PosTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.Description != oderInfoCopyTicket.Item1.OrderReference)).ToList();

            var posTicketPayments = receiptInfo.IsCopy ? 
                    oderInfoCopyTicket.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketPayment>().ToList():
                receiptInfo.PosTicket.GetObjectsOfType<PosTicketPayment>().ToList();
            
            var posTicketTotal = receiptInfo.IsCopy ? 
                    oderInfoCopyTicket.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketTotal>().First(): 
                receiptInfo.PosTicket.GetObjectsOfType<PosTicketTotal>().First();

            receipt.AddRange(FormatPosTicketOnlineOrder(oderInfoCopyTicket.Item1, receiptInfo));

            // Each remaining sale is formatted by the shared FormatPosTicketItemSale and flattened
            // into the receipt in ticket order.
            receipt.AddRange(itemSales.SelectMany(itemSale => FormatPosTicketItemSale(itemSale, receiptInfo).ToList()));

            // A new total object is built instead of reusing the ticket's. Its amount comes from
            // the ticket total, and its quantity is barcodes plus filtered sale quantities, so 4
            // barcodes plus sales of 2 and 1 give 7.
            receipt.AddRange(FormatPosTicketTotal(new PosTicketTotal { TotalAmount = posTicketTotal.TotalAmount, TotalQty = oderInfoCopyTicket.Item1.Barcodes.Count + itemSales.Sum(s => s.Qty)}, receiptInfo));

            posTicketPayments.ForEach(p =>
            {
                receipt.AddRange(FormatObject(p, oderInfoCopyTicket.Item1, receiptInfo));
            });

            receipt.AddRange(PrintLineBase.FormatEmptyLines(1));

            return receipt;
        }

        public List<PrintLineBase> FormatPosTicketOnlineOrder(PosTicketOrderInfo orderInfo, ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();

            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));
            // Unlike the offline layout, the voucher number printed here is OrderReference.
            receipt.Add(PrintLineText.CreateLeft("Voucher: #" + orderInfo.OrderReference));
            receipt.Add(PrintLineBase.EmptyLines());
            receipt.Add(PrintLineText.CreateLeft($"Reseller Id: {orderInfo.ResellerId}"));
            receipt.Add(PrintLineText.CreateLeft(orderInfo.ResellerName ?? ""));
            receipt.Add(PrintLineBase.EmptyLines());

            // Barcodes that share item, variant, price and timeslot collapse into one line,
            // because anonymous-type keys compare by value. Three barcodes at 10.00 with the same
            // key give count 3 and line amount 30.00.
            var groupedBarcodes = orderInfo.Barcodes.GroupBy(b => new { b.ItemDescription, b.VariantDescription, b.Price, b.Timeslot })
                .Select(x => new { x.Key.ItemDescription, x.Key.VariantDescription, count = x.Count(), unitPrice = x.Key.Price, lineAmount = x.Count() * x.Key.Price, x.Key.Timeslot });

            foreach (var x in groupedBarcodes)
            {
                var itemPrice = x.lineAmount.ToString("0.00");
                string[] itemDescription = null;

                // Uses the same split rule as the offline layout: only an over-wide description is
                // cut at spaces into at most width − price length + 1 pieces, and the price goes
                // on the first piece only.
                if ((x.ItemDescription.Length + itemPrice.Length) > receiptInfo.PrintWidthInChars)
                {
                    itemDescription = x.ItemDescription.Split(' ', receiptInfo.PrintWidthInChars - itemPrice.Length + 1);
                }
                else
                {
                    itemDescription = new[] { x.ItemDescription };
                }
                
                var firstLine = true;
                foreach (var item in itemDescription)
                {
                    receipt.Add(new PrintLineText()
                    {
                        Left = new PrintObject { Text = item },
                        Right = new PrintObject { Text = firstLine ? itemPrice : "" }
                    });
                    firstLine = false;
                }

                receipt.Add(PrintLineText.CreateLeft(x.VariantDescription + (x.Timeslot.HasValue ? x.Timeslot.Value.ToString(" dd MMMM HH:mm") : "")));
                // Shows the group count, then the unit price, e.g. "  3x10.00".
                receipt.Add(PrintLineText.CreateLeft($"  {x.count}x{x.unitPrice.ToString("0.00")}"));
            }

            // This line counts all barcodes of the order and uses OrderAmount, not the ticket
            // total. The singular label is chosen only for exactly one barcode, and the words here
            // are translated.
            receipt.Add(FormatBalanceReportField($"{receiptInfo.Translate("Total")} {orderInfo.Barcodes.Count} {(orderInfo.Barcodes.Count == 1 ? receiptInfo.Translate("Item_LowerCase") : receiptInfo.Translate("Items_LowerCase"))}", orderInfo.OrderAmount));

            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));

            return receipt;
        }
    }
}
