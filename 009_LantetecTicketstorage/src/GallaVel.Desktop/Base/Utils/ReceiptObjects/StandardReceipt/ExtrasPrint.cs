/*
 * Adds an order-number block to a receipt from the ticket's first sale entry. When that sale has a
 * positive device order number, it adds a blank line, a number line picked by the printing mode,
 * and sometimes a customer line to fill in.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using System.Collections.Generic;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class ExtrasPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            List<PrintLineBase> list = new List<PrintLineBase>();
            PosTicketSale firstOfType = receiptInfo.PosTicket.GetFirstOfType<PosTicketSale>();
            // A missing sale entry, a null Sale, or a device order number of zero or less returns
            // an empty list.
            if (firstOfType?.Sale != null && firstOfType.Sale.DeviceOrderNumber > 0)
            {
                list.Add(PrintLineBase.EmptyLines(1));
                // Other modes print no number line but keep the blank line and customer prompt.
                if (receiptInfo.OrderNumberPrinting == OrderNumberPrintingEnum.OrderNumbering)
                {
                    list.Add(new PrintLineText
                    {
                        Left = new PrintObject
                        {
                            Text = string.Format("{0} {1}", receiptInfo.Translate("YourOrderNumber"), firstOfType.Sale.DeviceOrderNumber)
                        }
                    });
                }
                else if (receiptInfo.OrderNumberPrinting == OrderNumberPrintingEnum.GeneralTicketNumbering)
                {
                    // Uses OrderNumber instead of the device number, with a fixed untranslated
                    // label.
                    list.Add(new PrintLineText
                    {
                        Left = new PrintObject
                        {
                            Text = "Order# " + firstOfType.Sale.OrderNumber
                        }
                    });
                }
                // Added only when customer info is requested and none is on the ticket yet.
                if (receiptInfo.AskCustomerInfo && receiptInfo.PosTicket.GetFirstOfType<PosTicketCustomerInfo>() == null)
                {
                    list.Add(PrintLineBase.EmptyLines(1));
                    list.Add(PrintLineText.CreateLeft("Customer:"));
                    list.Add(PrintLineText.CreateRight("______________________"));
                }
            }
            return list;
        }
    }
}
