/*
 * Prints the customer's order number after a sale, and, when customer info is requested but
 * missing from the ticket, a "Customer:" label with a blank line to fill in by hand. Nothing is
 * printed unless the ticket has a sale whose DeviceOrderNumber is above zero.
 */
using System.Collections.Generic;

using Alvono.Base.Base.PosTicket;

using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;


namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
  public class ExtrasPrint : ReceiptObject
  {
    public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
    {
      List<PrintLineBase> printLineBaseList = new List<PrintLineBase>();
      PosTicketSale firstOfType = receiptInfo.PosTicket.GetFirstOfType<PosTicketSale>();
      if (firstOfType?.Sale != null && firstOfType.Sale.DeviceOrderNumber > 0)
      {
        printLineBaseList.Add(PrintLineBase.EmptyLines(1));
        // Simple prints the translated "YourOrderNumber" text with DeviceOrderNumber; Full prints
        // "Order# " with the separate OrderNumber. Any other setting prints only the blank line
        // above.
        if (receiptInfo.OrderNumberPrinting == Common.Enums.OrderNumberPrintingEnum.Simple)
          printLineBaseList.Add((PrintLineBase) new PrintLineText()
          {
            Left = new PrintObject()
            {
              Text = string.Format("{0} {1}", receiptInfo.Translate("YourOrderNumber"),
                     (object) firstOfType.Sale.DeviceOrderNumber)
            }
          });
        else if (receiptInfo.OrderNumberPrinting == Common.Enums.OrderNumberPrintingEnum.Full)
          printLineBaseList.Add((PrintLineBase) new PrintLineText()
          {
            Left = new PrintObject() {Text = "Order# " + firstOfType.Sale.OrderNumber}
          });
        // The fill-in customer line is reached only inside the order-number block, so a ticket
        // without a device order number never gets it.
        if (receiptInfo.AskCustomerInfo &&
            receiptInfo.PosTicket.GetFirstOfType<PosTicketCustomerInfo>() == null)
        {
          printLineBaseList.Add(PrintLineBase.EmptyLines(1));
          printLineBaseList.Add(PrintLineText.CreateLeft("Customer:"));
          printLineBaseList.Add(PrintLineText.CreateRight("______________________"));
        }
      }
      return printLineBaseList;
    }
  }
}
