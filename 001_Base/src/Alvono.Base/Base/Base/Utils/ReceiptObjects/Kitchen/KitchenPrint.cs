using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.Base.Base.Utils.ReceiptObjects.Kitchen
{
    public class KitchenPrint : ReceiptObject
    {

        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var posTicket = receiptInfo.PosTicket;
            Alvono.SaleModel.Sale tableOrder = null;
            if (posTicket.TicketTypeEnum == TicketTypeEnum.KitchenPrint)
            {
                posTicket = receiptInfo.PosTicket.GetFirstOfType<PosTicketPrintCopy>().OriginalPosTicket;
                tableOrder = posTicket.GetFirstOfType<Base.PosTicket.PosTicketSale>()?.Sale;
            }

            var posTicketTableInfo = posTicket.GetFirstOfType<Alvono.Base.PosTicket.PosTicketTableInfo>();

            var printContent = new List<PrintLineBase>();
            var posTicketItemSales = posTicket.GetObjectsOfType<PosTicketItemSale>().Where(sl => sl.Qty > 0).ToList();
            if (!posTicketItemSales.Any()) return new List<PrintLineBase> { };

            printContent.AddRange(PrintLineBase.FormatEmptyLines(8));

            printContent.Add(PrintLineText.CreateCenter("*** Kitchen ***",36, FontType.Bold, TextAlign.Center));
            printContent.AddRange(PrintLineBase.FormatEmptyLines(1));
            if (posTicketTableInfo != null)
            {
                var tableText = string.IsNullOrEmpty(posTicketTableInfo.RoomName) ? posTicketTableInfo.TableName : string.IsNullOrEmpty(posTicketTableInfo.TableName) ? posTicketTableInfo.RoomName : $"{posTicketTableInfo.RoomName} - {posTicketTableInfo.TableName}";
                if (!string.IsNullOrEmpty(tableText))
                {
                    printContent.Add(PrintLineText.CreateCenter(tableText ?? "",34, FontType.Bold, TextAlign.Center));
                }
                printContent.AddRange(PrintLineBase.FormatEmptyLines(1));
            }
            printContent.Add(PrintLineText.CreateLeft($"Server: {posTicket.UserName}",27,FontType.Normal, TextAlign.Left));
            printContent.Add(PrintLineText.CreateLeft($"Date: {posTicket.TransactionDate.ToString("dd-MMM-yyy HH:mm:ss")}", 27, FontType.Normal, TextAlign.Left));

            var orderNumber = tableOrder?.GetPrintableOrderNumber(receiptInfo.OrderNumberPrinting);
            if (orderNumber != null)
            {
                printContent.Add(PrintLineText.CreateLeft($"Order: {orderNumber}", 27, FontType.Normal, TextAlign.Left));
            }
            printContent.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            if (!string.IsNullOrEmpty(posTicket.Remark))
            {
                printContent.AddRange(PrintLineBase.FormatEmptyLines(1));
                printContent.Add(PrintLineText.CreateCenter(posTicket.Remark ?? "",27, FontType.Bold, TextAlign.Center));
                printContent.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            }
            printContent.AddRange(PrintLineBase.FormatEmptyLines(1));

            foreach (var itemSale in posTicketItemSales)
            {
                printContent.Add(PrintLineText.CreateLeft($"{itemSale.Qty:0}x  {itemSale.ItemDescription}",32,FontType.Bold, TextAlign.Left));
                if (!string.IsNullOrEmpty(itemSale.VariantDescription))
                {
                    printContent.Add(PrintLineText.CreateLeft($"      {itemSale.VariantDescription}",32,FontType.Bold, TextAlign.Left));
                }

                foreach (var FormData in itemSale.FormDataPerUnit)
                {
                    foreach (var FormDataRow in FormData)
                    {
                        foreach (var Data in FormDataRow.Data) {
                            printContent.Add(PrintLineText.CreateLeft($"       {Data.Value}", 34, FontType.Bold, TextAlign.Left));
                        }
                    
                    }

                }

   

                if (!string.IsNullOrEmpty(itemSale.Remark))
                {
                    printContent.Add(PrintLineText.CreateLeft($"       {itemSale.Remark}",34, FontType.Inverse, TextAlign.Left));
                }
            }
            printContent.AddRange(PrintLineBase.FormatEmptyLines(1));
            printContent.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            if (receiptInfo.PrintKitchenRemarkArea)
            {
                printContent.Add(PrintLineText.CreateLeft("Remark", 27, FontType.Normal, TextAlign.Left));
                printContent.AddRange(PrintLineBase.FormatEmptyLines(8));
                printContent.Add(new PrintLineSimpleLine { Tickness = 2, WidthPercentage = 100, Dashed = true });
            }
            printContent.AddRange(PrintLineBase.FormatEmptyLines(5));
            return printContent;
        }
    }
}
