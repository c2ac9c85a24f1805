/*
 * Builds the receipt lines for an online order, whose contents are listed from the order's
 * barcodes rather than from ticket sale lines. GetPrintLines takes sales, payments and total from
 * the original ticket when printing a copy and from the current ticket otherwise. It prints the
 * barcode-based voucher block, then the remaining item sales through FormatPosTicketItemSale.
 * After those come a total, each payment formatted with the order info, and one blank line.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class OnlineOrderPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();
            var (orderInfo, copyTicket) = GetOrderInfoAndCopyTicket(receiptInfo);

            // Sale lines whose Description equals the order reference are dropped, so only the
            // other sales are listed after the voucher block.
            var itemsSales = receiptInfo.IsCopy
            ? copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.Description != orderInfo.OrderReference).ToList()
            : receiptInfo.PosTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.Description != orderInfo.OrderReference).ToList();
            
            var payments = receiptInfo.IsCopy ? copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketPayment>().ToList() : receiptInfo.PosTicket.GetObjectsOfType<PosTicketPayment>().ToList();
            var total = receiptInfo.IsCopy ? copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketTotal>().First() : receiptInfo.PosTicket.GetObjectsOfType<PosTicketTotal>().First();

            receipt.AddRange(FormatPosTicketOnlineOrder(orderInfo, receiptInfo));
            receipt.AddRange(itemsSales.SelectMany(itemSale => FormatPosTicketItemSale(itemSale, receiptInfo).ToList()));
            // The printed total keeps the ticket amount but recounts quantity as one per barcode
            // plus the remaining sales' Qty. For example, 3 barcodes and one extra sale of Qty 2
            // give 5.
            receipt.AddRange(FormatPosTicketTotal(new PosTicketTotal()
            {
                TotalAmount = total.TotalAmount,
                TotalQty = orderInfo.Barcodes.Count + itemsSales.Sum(s => s.Qty)
            }, receiptInfo));
            payments.ForEach(p =>
            {
                receipt.AddRange(FormatObject(p, orderInfo, receiptInfo));
            }); 
            receipt.AddRange(PrintLineBase.FormatEmptyLines(1));

            return receipt;
        }

        public List<PrintLineBase> FormatPosTicketOnlineOrder(PosTicketOrderInfo orderInfo, ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();

            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));
            receipt.Add(PrintLineText.CreateLeft($"Voucher: #{orderInfo.OrderReference}"));
            receipt.Add(PrintLineBase.EmptyLines(1));
            receipt.Add(PrintLineText.CreateLeft($"Reseller Id: {orderInfo.ResellerId}"));
            receipt.Add(PrintLineText.CreateLeft($"{orderInfo.ResellerName ?? ""}"));
            receipt.Add(PrintLineBase.EmptyLines(1));
            
            // Barcodes sharing item, variant, price and timeslot collapse into one row. For
            // example, two barcodes at 10.00 give Qty 2, unit 10.00 and line amount 20.00.
            var groupedBarcodes = orderInfo.Barcodes
                .GroupBy(b => new { b.ItemDescription, b.VariantDescription, b.Price, b.Timeslot })
                .Select(x => new { x.Key.ItemDescription, ItemSubDescription = x.Key.VariantDescription, Qty = x.Count(), UnitAmount = x.Key.Price, LineAmount = x.Count() * x.Key.Price, x.Key.Timeslot });
            
            foreach (var item in groupedBarcodes)
            {
                var price = item.LineAmount.ToString("0.00");
                string[] itemDescriptions;
                // Overlong descriptions are split at spaces into at most width - price length + 1
                // parts, one row each, with the line amount only on the first row.
                if (item.ItemDescription.Length + price.Length > receiptInfo.PrintWidthInChars)
                {
                    itemDescriptions = item.ItemDescription.Split(' ', (receiptInfo.PrintWidthInChars - price.Length + 1));
                }
                else
                {
                    itemDescriptions = new[] {item.ItemDescription};
                }

                var firstLine = true;
                foreach (var itemDescription in itemDescriptions)
                {
                    receipt.Add(new PrintLineText()
                    {
                        Left = new PrintObject()
                        {
                            Text = itemDescription
                        },
                        Right = new PrintObject()
                        {
                            Text = firstLine ? price : ""
                        }
                    });
                    firstLine = false;
                }

                // The timeslot is appended after a leading space; groups without one print only
                // the variant text.
                receipt.Add(PrintLineText.CreateLeft($"{item.ItemSubDescription}{(item.Timeslot.HasValue ? item.Timeslot.Value.ToString(" dd MMMM HH:mm") : "" )}"));
                receipt.Add(PrintLineText.CreateLeft($"  {item.Qty}x{item.UnitAmount.ToString("0.00")}"));
            }
            
            // Unlike the offline layout, this total line is translated. Its count comes from the
            // barcodes and its amount from OrderAmount, not from the ticket total, and exactly one
            // barcode selects the singular label.
            receipt.Add(FormatBalanceReportField($"{receiptInfo.Translate("Total")} {orderInfo.Barcodes.Count} {(orderInfo.Barcodes.Count == 1 ? receiptInfo.Translate("Item_LowerCase") : receiptInfo.Translate("Items_LowerCase"))}", orderInfo.OrderAmount));
            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));

            return receipt;
        }
    }
}
