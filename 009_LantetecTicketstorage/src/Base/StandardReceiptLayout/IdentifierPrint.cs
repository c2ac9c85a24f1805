/*
 * Builds the receipt's identifying header as one column-based print line with three label/value
 * pairs: terminal, transaction date and time, and ticket number. Labels come from
 * receiptInfo.Translate and fall back to an empty string when no translation is returned.
 */
using System.Collections.Generic;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class IdentifierPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // If the ticket has no device info, a default instance is used so formatting still
            // goes ahead with its default DeviceNumber.
            var device = receiptInfo.PosTicket.GetFirstOfType<PosTicketDeviceInfo>() ?? new PosTicketDeviceInfo();
            var printLine = new PrintLineColumns();
            
            // The terminal value is the location, then the device number zero-padded to three
            // digits, so location 12 with device 7 prints as "12/007".
            printLine.Columns.Add(new List<PrintColumn>
            {
                new PrintColumn {
                    // The label widths across the three pairs are 30, 50 and 20, which sum to 100.
                    Text = receiptInfo.Translate("Term") ?? "",
                    TextAlign = TextAlign.Left,
                    Width = 30
                },
                new PrintColumn {
                    Text = $"{receiptInfo.LocationNumber}/{device.DeviceNumber:D3}",
                    TextAlign = TextAlign.Left
                }
            });
            printLine.Columns.Add(new List<PrintColumn>
            {
                new PrintColumn {
                    Text = receiptInfo.Translate("Date") ?? "",
                    TextAlign = TextAlign.Left,
                    Width = 50
                },
                new PrintColumn {
                    Text = $"{receiptInfo.PosTicket.TransactionDate:dd/MM/yyyy} {receiptInfo.PosTicket.TransactionDate:HH:mm}",
                    TextAlign = TextAlign.Left
                }
            });
            printLine.Columns.Add(new List<PrintColumn>
            {
                new PrintColumn {
                    // Only the ticket pair is right-aligned. D6 pads ticket number 42 to "000042".
                    Text = receiptInfo.Translate("Ticket") ?? "",
                    TextAlign = TextAlign.Right,
                    Width = 20
                },
                new PrintColumn {
                    Text = receiptInfo.PosTicket.TicketNumber.ToString("D6"),
                    TextAlign = TextAlign.Right
                }
            });

            // All three pairs sit in a single PrintLineColumns, so the caller always gets a
            // one-element list.
            return new List<PrintLineBase> { printLine };
        }
    }
}
