/*
 * Builds the receipt lines for an offline order. The voucher block shows the order barcode, the
 * reference and the reseller, then one entry per item sale and a total line. After it come the
 * shared total and payment sections and one blank line. GetPrintLines reads sales, total and
 * payments from the original ticket when printing a copy and from the current ticket otherwise,
 * and passes them to FormatPosTicketOfflineOrder. The order info comes from
 * GetOrderInfoAndCopyTicket in both cases, and each payment is formatted with it.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class OfflineOrderPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();
            
            List<PosTicketPayment> payments;
            PosTicketTotal total;
            List<PosTicketItemSale> itemSales;
            
            // copyTicket is only dereferenced on the copy path, so it only needs a value when
            // IsCopy is true.
            var (orderInfo, copyTicket) = GetOrderInfoAndCopyTicket(receiptInfo);
            
            if(receiptInfo.IsCopy)
            {
                payments = copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketPayment>().ToList();
                // First() throws if the chosen ticket holds no PosTicketTotal, so every printed
                // ticket must carry one.
                total = copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketTotal>().First();
                itemSales = copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketItemSale>().ToList();
            }
            else
            {
                payments = receiptInfo.PosTicket.GetObjectsOfType<PosTicketPayment>().ToList();
                total = receiptInfo.PosTicket.GetObjectsOfType<PosTicketTotal>().First();
                itemSales = receiptInfo.PosTicket.GetObjectsOfType<PosTicketItemSale>().ToList();
            }
            
            receipt.AddRange(FormatPosTicketOfflineOrder(orderInfo, itemSales, total, receiptInfo.PrintWidthInChars));
            receipt.AddRange(FormatPosTicketTotal(total, receiptInfo));
            payments.ForEach(p =>
            {
                receipt.AddRange(FormatObject(p, orderInfo, receiptInfo));
            });
            receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
            
            return receipt;
        }

        /// <summary>
        /// Lays the voucher out between two dashed rules. The closing total uses the ticket total's
        /// quantity and amount rather than summing itemSales, and its wording is fixed English, not
        /// translated.
        /// </summary>
        public List<PrintLineBase> FormatPosTicketOfflineOrder(PosTicketOrderInfo orderInfo, List<PosTicketItemSale> itemSales, PosTicketTotal posTicketTotal, int printWidthInChars)
        {
            var receipt = new List<PrintLineBase>();

            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));
            receipt.Add(PrintLineText.CreateLeft($"Voucher: #{orderInfo.OrderBarcode}"));
            receipt.Add(PrintLineText.CreateLeft(orderInfo.OrderReference));
            receipt.Add(PrintLineBase.EmptyLines(1));
            receipt.Add(PrintLineText.CreateLeft($"Reseller Id: {orderInfo.ResellerId}"));
            receipt.Add(PrintLineText.CreateLeft($"{orderInfo.ResellerName ?? ""}"));
            receipt.Add(PrintLineBase.EmptyLines(1));

            foreach (var itemSale in itemSales)
            {
                var price = (itemSale.Qty * itemSale.Price).ToString("0.00");
                string[] itemDescriptions;
                // When description plus price would overflow the line, the description is split at
                // spaces into at most printWidthInChars - price.Length + 1 parts, each printed on
                // its own row. Example: width 32 and price "12.50" allow up to 28 parts, so a
                // three-word name prints as three rows.
                if (itemSale.ItemDescription.Length + price.Length > printWidthInChars)
                {
                    itemDescriptions = itemSale.ItemDescription.Split(' ', (printWidthInChars - price.Length + 1));
                }
                else
                {
                    itemDescriptions = new[] {itemSale.ItemDescription};
                }
                var firstLine = true;
                foreach (var itemDescription in itemDescriptions)
                {
                    // Only the first row carries the line amount (Qty × Price) on the right; later
                    // rows leave it empty.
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
                // The timeslot format starts with a space so it is set apart from the variant
                // text; with no timeslot only the variant prints.
                receipt.Add(PrintLineText.CreateLeft($"{itemSale.VariantDescription}{(itemSale.TicketDetails.Timeslot.HasValue ? itemSale.TicketDetails.Timeslot.Value.ToString(" dd MMMM HH:mm") : "" )}"));
                // Quantity prints without decimals and unit price with two, e.g. Qty 2 and Price
                // 7.5 print as "  2x7.50".
                receipt.Add(PrintLineText.CreateLeft($"  {itemSale.Qty.ToString("0")}x{itemSale.Price.ToString("0.00")}"));
                receipt.Add(PrintLineBase.EmptyLines(1));
            }

            receipt.Add(FormatBalanceReportField($"Total {posTicketTotal.TotalQty.ToString("0")} {(posTicketTotal.TotalQty == 1 ? "item" : "items")}", posTicketTotal.TotalAmount));
            receipt.Add(PrintLineText.CreateCenter("-------------------------------"));

            return receipt;
        }
    }
}
