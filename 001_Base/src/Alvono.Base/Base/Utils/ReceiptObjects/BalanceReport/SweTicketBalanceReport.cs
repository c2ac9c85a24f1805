/*
 * Builds the printable layout of a Swedish X or Z balance report from the ticket in a ReceiptInfo.
 * It reads the device info and the balance report entries from the ticket. It then appends text,
 * dashed and empty print lines in a fixed order: header, sales and VAT totals, registration counts
 * and grand totals. Whether a sequence number is present decides the Z or X labels and whether a
 * serial number line appears. Lines are returned in the order they should appear on paper.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport
{
    /// <summary>
    /// Receipt object whose override builds the balance report lines from the ReceiptInfo it is
    /// given; the class keeps no state between calls.
    /// </summary>
    public class SweTicketBalanceReport : ReceiptObject
    {
        /// <summary>
        /// Left labels and right values alternate, so most fields take two lines, e.g. "Company
        /// name" followed by the corporate identity on the next line.
        /// </summary>
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // A missing device entry falls back to a fresh PosTicketDeviceInfo, so the
            // identification number prints that type's default DeviceNumber.
            var posTicketDevice = receiptInfo.PosTicket.GetFirstOfType<PosTicketDeviceInfo>() ?? new PosTicketDeviceInfo();
            var posBalanceReport = receiptInfo.PosTicket.GetFirstOfType<PosTicketBalanceReport>();

            var printLines = new List<PrintLineBase>();
            var swedishBalanceReport = posBalanceReport.SWEBalanceReport;
            // A present SequenceNumber marks the report as Z; without one it is an X report. The
            // same test is repeated for the serial number and report type lines.
            printLines.Add(PrintLineText.CreateLeft(swedishBalanceReport.SequenceNumber.HasValue ? "Z report" : "X report"));
            printLines.Add(PrintLineText.CreateLeft("Company name"));
            printLines.Add(PrintLineText.CreateRight(swedishBalanceReport.CorporateIdentity));
            printLines.Add(PrintLineText.CreateLeft("Identification number"));
            printLines.Add(PrintLineText.CreateRight(posTicketDevice.DeviceNumber.ToString()));
            printLines.Add(PrintLineText.CreateLeft("Date and time"));
            // Created is converted to the host's local time before formatting, so the printed time
            // depends on the machine's time zone.
            printLines.Add(PrintLineText.CreateRight(swedishBalanceReport.Created.ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt")));
            if(swedishBalanceReport.SequenceNumber.HasValue)
            {
                printLines.Add(PrintLineText.CreateLeft("Serial number"));
                // Inside this branch the nullable SequenceNumber has a value, so ToString prints
                // the number itself.
                printLines.Add(PrintLineText.CreateRight(swedishBalanceReport.SequenceNumber.ToString()));
            }
            printLines.Add(PrintLineText.CreateLeft("Report type"));
            printLines.Add(PrintLineText.CreateRight(swedishBalanceReport.SequenceNumber.HasValue ? "Z daily report" : "X daily report"));

            printLines.Add(PrintLineDashed.Create());
            printLines.Add(PrintLineText.CreateLeft("Total sales amount"));
            // Amounts use the 0.00 format, so 1234.5 prints as "1234.50 SEK"; the decimal
            // separator follows the current culture.
            printLines.Add(PrintLineText.CreateRight($"{swedishBalanceReport.TotalSalesAmount:0.00} SEK"));
            printLines.Add(PrintLineBase.EmptyLines(1));
            printLines.Add(PrintLineText.CreateLeft("VAT"));
            // A null VatAmounts leaves only the "VAT" heading, with no rate rows under it.
            if (swedishBalanceReport.VatAmounts != null)
            {
                foreach (var vatAmount in swedishBalanceReport.VatAmounts)
                {
                    // Each VAT rate yields two rows, its net base and its tax. The ###.00 format
                    // drops leading zeros: a rate of 25 prints "25.00" and 0 prints ".00".
                    printLines.Add(PrintLineBase.FormatTwoColumns($"Vat {vatAmount.VatRate:###.00}% Net", $"{vatAmount.VatBase:0.00} SEK", FontType.Normal));
                    printLines.Add(PrintLineBase.FormatTwoColumns($"Vat {vatAmount.VatRate:###.00}%", $"{vatAmount.VatAmount:0.00} SEK", FontType.Normal));
                }
            }
            printLines.Add(PrintLineDashed.Create());
            // Each of these counts is added as a single entry built by
            // FormatBalanceReportFieldCount.
            printLines.Add(FormatBalanceReportFieldCount("Goods sold", swedishBalanceReport.GoodsSoldCount));
            printLines.Add(FormatBalanceReportFieldCount("Services sold", swedishBalanceReport.ServicesSoldCount));
            printLines.Add(FormatBalanceReportFieldCount("Cash receipts", swedishBalanceReport.CashReceiptCount));
            printLines.Add(PrintLineText.CreateLeft("Receipt copies and amount"));
            // Composite fields carry a Count and an Amount printed together: Count 3 and Amount 45
            // print "Count: 3, total: 45.00 SEK".
            printLines.Add(PrintLineText.CreateRight($"Count: {swedishBalanceReport.ReceiptCopyCount.Count}, total: {swedishBalanceReport.ReceiptCopyCount.Amount:0.00} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Practice mode reg."));
            printLines.Add(PrintLineText.CreateRight($"Count: {swedishBalanceReport.RegistrationsInPracticeModeAndAmount.Count}, total: {swedishBalanceReport.RegistrationsInPracticeModeAndAmount.Amount.ToString("0.00")} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Sales total broken payment"));
            printLines.Add(PrintLineText.CreateLeft("Returns and amount"));
            printLines.Add(PrintLineText.CreateRight($"Count: {swedishBalanceReport.ReturnsAndAmounts.Count}, total: {swedishBalanceReport.ReturnsAndAmounts.Amount:0.00} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Discounts"));
            printLines.Add(PrintLineText.CreateRight($"{swedishBalanceReport.DiscountProvided:0.00} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Other registrations"));
            printLines.Add(PrintLineText.CreateRight($"Count: {swedishBalanceReport.OtherRegistrations.Count}, total: {swedishBalanceReport.OtherRegistrations.Amount:0.00} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Uncompleted sales"));
            printLines.Add(PrintLineText.CreateRight($"Count: {swedishBalanceReport.UncompletedSales.Count}, total: {swedishBalanceReport.UncompletedSales.Amount:0.00} SEK"));
            printLines.Add(PrintLineDashed.Create());
            printLines.Add(PrintLineText.CreateLeft("Grand total sales"));
            printLines.Add(PrintLineText.CreateRight($"{swedishBalanceReport.GrandTotals:0.00} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Grand total returns"));
            printLines.Add(PrintLineText.CreateRight($"{swedishBalanceReport.GrandReturns:0.00} SEK"));
            printLines.Add(PrintLineText.CreateLeft("Grand total net"));
            printLines.Add(PrintLineText.CreateRight($"{swedishBalanceReport.GrandTotalNet:0.00} SEK"));
            // Four empty lines are added here, and the result of FormatEmptyLines(2) is appended
            // on return.
            printLines.Add(PrintLineBase.EmptyLines(4));
            
            return printLines.Concat(PrintLineBase.FormatEmptyLines(2)).ToList();
        }
    }
}
