/*
 * Builds a kitchen ticket listing the items sold with a positive quantity. For a revoke ticket,
 * every value is read from the original ticket held in its print copy part instead of the revoke
 * ticket itself. The layout is leading blank lines, a wide header, the room and table, the server,
 * the date and an optional order number, then a dashed separator and an optional ticket remark.
 * After that come the items with their variants, form values and remarks, followed by an optional
 * remark area and trailing blank lines.
 */
using System.Linq;
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Enums.Table;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.SaleModel;

namespace Alvono.Base.Base.Utils.ReceiptObjects.Kitchen
{
    public class KitchenPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var ticket = receiptInfo.PosTicket;

            Sale sale = null;
            if (ticket.TicketTypeEnum == TicketTypeEnum.KitchenPrintRevoke)
            {
                // The print copy part must be present for a revoke ticket, because its result is
                // used without a null check; all later reads, including items, user, date and
                // remark, then come from the original ticket.
                ticket = receiptInfo.PosTicket.GetFirstOfType<PosTicketPrintCopy>().OriginalPosTicket;
            }
            // The sale may be null, and then the order number is null and its line is skipped.
            sale = ticket.GetFirstOfType<PosTicketSale>()?.Sale;

            var tableInfo = ticket.GetFirstOfType<PosTicketTableInfo>();
            var deviceNumber = ticket.GetFirstOfType<PosTicketDeviceInfo>()?.DeviceNumber;

            List<PrintLineBase> receiptLines = new List<PrintLineBase>();

            // Only lines with a positive quantity are printed, so lines with zero or negative
            // quantity never reach the kitchen.
            var itemSaleLines = ticket.GetObjectsOfType<PosTicketItemSale>().Where(sl => sl.Qty > 0).ToList();
            // With no such lines the method returns no lines at all instead of a header with an
            // empty body.
            if (!itemSaleLines.Any())
                return new List<PrintLineBase>(); // Leeg bonnetje

            receiptLines.AddRange(PrintLineBase.FormatEmptyLines(8));

            // Kitchen
            receiptLines.Add(PrintLineText.CreateCenter("*** Kitchen ***", 36, FontType.Wide, TextAlign.Center));
            receiptLines.AddRange(PrintLineBase.FormatEmptyLines(1));

            // Room - Table
            if (tableInfo != null)
            {
                // If the room name is empty, the table name is used; if the table name is empty,
                // the room name is used; otherwise both are joined, for example "Terrace - 4".
                // When both are empty the name line is skipped but the blank line below is still
                // added.
                var tableName = string.IsNullOrEmpty(tableInfo.RoomName) ? tableInfo.TableName : string.IsNullOrEmpty(tableInfo.TableName) ? tableInfo.RoomName : $"{tableInfo.RoomName} - {tableInfo.TableName}";
                if (!string.IsNullOrEmpty(tableName))
                {
                    receiptLines.Add(PrintLineText.CreateCenter(tableName, 34, FontType.Wide, TextAlign.Center));
                }
                receiptLines.AddRange(PrintLineBase.FormatEmptyLines(1));
            }

            // Steward
            receiptLines.Add(PrintLineText.CreateLeft("Server: " + ticket.UserName, 27, FontType.Normal, TextAlign.Left));

            // Time
            receiptLines.Add(PrintLineText.CreateLeft("Date: " + ticket.TransactionDate.ToString("dd-MMM-yyy HH:mm:ss"), 27, FontType.Normal, TextAlign.Left));

            // Order no
            var orderNumber = sale?.GetPrintableOrderNumber(receiptInfo.OrderNumberPrinting);
            // The order line appears only when the sale yields a printable number for the
            // configured order number printing.
            if (orderNumber != null)
            {
                receiptLines.Add(PrintLineText.CreateLeft("Order: " + orderNumber, 27, FontType.Normal, TextAlign.Left));
            }

            receiptLines.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            // Remark

            if (!string.IsNullOrEmpty(ticket.Remark))
            {
                receiptLines.AddRange(PrintLineBase.FormatEmptyLines(1));
                // The ticket remark is centred in wide font and closed by its own separator.
                receiptLines.Add(PrintLineText.CreateCenter(ticket.Remark, 27, FontType.Wide, TextAlign.Center));
                receiptLines.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            }

            receiptLines.AddRange(PrintLineBase.FormatEmptyLines(1));

            // Items

            foreach (PosTicketItemSale itemSale in itemSaleLines)
            {
                // The "0" format prints the quantity without decimals, so a quantity of 2.0
                // appears as "2x".
                receiptLines.Add(PrintLineText.CreateLeft($"{itemSale.Qty:0}x  {itemSale.ItemDescription}", 32, FontType.Wide, TextAlign.Left));
                if (!string.IsNullOrEmpty(itemSale.VariantDescription))
                {
                    receiptLines.Add(PrintLineText.CreateLeft("      " + itemSale.VariantDescription, 32, FontType.Wide, TextAlign.Left));
                }

                // Form data is nested per unit, then per form, then per key and value pair; only
                // the values are printed, each indented under its item.
                foreach (var dataPerUnit in itemSale.FormDataPerUnit)
                {
                    foreach (var data in dataPerUnit)
                    {
                        foreach (var pair in data.Data)
                        {
                            receiptLines.Add(PrintLineText.CreateLeft("       " + pair.Value, 34, FontType.Wide, TextAlign.Left));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(itemSale.Remark))
                {
                    // The item remark is printed in wide bold after the item's form values.
                    receiptLines.Add(PrintLineText.CreateLeft("       " + itemSale.Remark, 34, FontType.WideBold, TextAlign.Left));
                }
            }

            receiptLines.AddRange(PrintLineBase.FormatEmptyLines(1));
            receiptLines.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });

            // remark
            if (receiptInfo.PrintKitchenRemarkArea)
            {
                // When enabled, a Remark label is followed by eight blank lines and a separator.
                receiptLines.Add(PrintLineText.CreateLeft("Remark", 27, FontType.Normal, TextAlign.Left));
                receiptLines.AddRange(PrintLineBase.FormatEmptyLines(8));
                receiptLines.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            }

            // Five blank lines end the ticket after the optional remark area.
            receiptLines.AddRange(PrintLineBase.FormatEmptyLines(5));
            
            return receiptLines;
        }
    }
}
