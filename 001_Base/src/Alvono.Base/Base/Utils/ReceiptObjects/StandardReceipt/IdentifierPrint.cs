/*
 * Prints one identification row with three label-over-value columns: terminal, transaction date
 * and ticket number.
 */
using System.Collections.Generic;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;


namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
  public class IdentifierPrint : ReceiptObject
  {
    public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
    {
      // When the ticket has no device info, a fresh PosTicketDeviceInfo is used, so the row still
      // prints.
      PosTicketDeviceInfo posTicketDeviceInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketDeviceInfo>() ??
                                                new PosTicketDeviceInfo();
      PrintLineColumns printLineColumns = new PrintLineColumns();
      // Column widths are percentages, 23, 54 and 23, which together fill the full line. The
      // terminal reads as location number, slash, device number padded to three digits: location
      // 12 with device 5 prints "12/005".
      printLineColumns.Columns.Add(new List<PrintColumn>()
      {
        new PrintColumn()
            {Text = receiptInfo.Translate("Term") ?? "", TextAlign = TextAlign.Left, Width = 23M},
        new PrintColumn()
        {
          Text = $"{receiptInfo.LocationNumber}/{posTicketDeviceInfo.DeviceNumber:D3}",
          TextAlign = TextAlign.Left
        }
      });
      // The date is day/month/year followed by a 24-hour time, for example "03/07/2024 14:05".
      printLineColumns.Columns.Add(new List<PrintColumn>()
      {
        new PrintColumn()
            {Text = receiptInfo.Translate("Date") ?? "", TextAlign = TextAlign.Left, Width = 54M},
        new PrintColumn()
        {
          Text =
       $"{receiptInfo.PosTicket.TransactionDate:dd/MM/yyyy} {receiptInfo.PosTicket.TransactionDate:HH:mm}",
          TextAlign = TextAlign.Left
        }
      });
      // The ticket number is zero-padded to six digits, so 42 prints as "000042"; the column is
      // right-aligned to close the line.
      printLineColumns.Columns.Add(new List<PrintColumn>()
      {
        new PrintColumn()
            {Text = receiptInfo.Translate("Ticket") ?? "", TextAlign = TextAlign.Right, Width = 23M},
        new PrintColumn()
        {
          Text = receiptInfo.PosTicket.TicketNumber.ToString("D6"),
          TextAlign = TextAlign.Right
        }
      });
      return new List<PrintLineBase>()
      {
        (PrintLineBase) printLineColumns
      };
    }
  }
}
