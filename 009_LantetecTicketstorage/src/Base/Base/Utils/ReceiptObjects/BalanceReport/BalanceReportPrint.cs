/*
 * Builds the print lines for a balance report ticket. When the ticket carries a balance report
 * part with a SWE report, the whole layout comes from SweTicketBalanceReport and nothing else here
 * is used. Otherwise it prints a header (title, company, date, user, location, device and, in
 * shift-based mode, the shift id), appends the lines from StandardBalanceReport, and ends with
 * blank padding.
 */
using System.Linq;
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Base.Utils.ReceiptObjects.AuditTrail;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport
{
  public class BalanceReportPrint : ReceiptObject
  {
    public override List<PrintLineBase> GetPrintLines(Base.PrintObjects.ReceiptInfo receiptInfo)
    {
      // The null-conditional gives null both when the ticket has no balance report part and when
      // that part has no SWE report, so both cases fall through to the standard layout.
      var sweBalanceReport = receiptInfo.PosTicket.GetFirstOfType<PosTicketBalanceReport>()?.SWEBalanceReport;

      if (sweBalanceReport != null)
      {
        return new SweTicketBalanceReport().GetPrintLines(receiptInfo);
      }
      var result = new List<PrintLineBase>();

      // Falls back to a fresh device info so the Device line is still printed when the ticket has
      // no device part.
      var deviceInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketDeviceInfo>() ?? new PosTicketDeviceInfo();

      result.AddRange(PrintLineText.FormatCenter(GetCashcountName(receiptInfo.PosTicket.TicketTypeEnum) ?? ""));
      result.AddRange(PrintLineBase.FormatEmptyLines());
      result.AddRange(PrintLineText.FormatLeft(receiptInfo.CompanyName));
      result.AddRange(PrintLineText.FormatLeft($"{receiptInfo.Translate("Date")}: {receiptInfo.PosTicket.TransactionDate:dd MMM yyyy  HH:mm:ss}"));
      result.AddRange(PrintLineText.FormatLeft($"{receiptInfo.Translate("User")}: {receiptInfo.PosTicket.UserName}"));
      result.AddRange(PrintLineText.FormatLeft($"{receiptInfo.Translate("Location")}: {receiptInfo.LocationName}"));
      result.AddRange(PrintLineText.FormatLeft($"{receiptInfo.Translate("Device")}: {deviceInfo?.DeviceName}"));
      // The shift line appears only in shift-based cash count mode; other modes print no shift at
      // all.
      if (receiptInfo.CashcountMode == CashcountModeEnum.ShiftBased)
      {
        result.AddRange(PrintLineText.FormatLeft($"{receiptInfo.Translate("Shift")}: {receiptInfo.ShiftId}"));
      }
      result.AddRange(PrintLineBase.FormatEmptyLines());

      // The report body comes after the header and its blank line, so this call must stay after
      // them.
      result.AddRange(new StandardBalanceReport().GetPrintLines(receiptInfo));

      // The trailing blank lines are added in two steps, four here and two more in the returned
      // list.
      result.AddRange(PrintLineBase.FormatEmptyLines(4)); 

      return result.Concat(PrintLineBase.FormatEmptyLines(2)).ToList();
    }

    /// <summary>
    /// Maps the three balance ticket types to fixed titles; any other type prints its enum name
    /// between asterisks, so the result is never null.
    /// </summary>
    public string GetCashcountName(TicketTypeEnum ticketType)
    {
      switch (ticketType)
      {
          case TicketTypeEnum.BalanceSignOn:
              return "* BALANCE SIGN ON *";
          case TicketTypeEnum.BalanceSignOff:
              return "* BALANCE SIGN OFF *";
          case TicketTypeEnum.BalanceCheck:
              return "* BALANCE CHECK *";
          default:
              return $"* {ticketType} *";
      }

    }
  }
}
