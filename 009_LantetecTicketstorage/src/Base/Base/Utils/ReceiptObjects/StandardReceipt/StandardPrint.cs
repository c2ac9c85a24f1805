/*
 * Builds the full list of print lines for a standard receipt by stacking sections in a fixed
 * order: logo, header with banners, stopped-sale notice, refund info, an order-specific or
 * standard body, VAT and remark, fiscalization, EFT payment slips, flight info, footer,
 * identifiers, barcode, extras and trailing blank lines. Banner lines are added to
 * receiptInfo.Header before the header is copied into the output. Body, VAT, remark, fiscalization
 * and flight data are read from the original ticket when printing a copy. The standard body path
 * hands off to StandardBodyPrint.
 */
using Alvono.Base.Base.Device.Info;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Base.Helpers;
using Alvono.Base.Base.Logging;
using Alvono.Base.Base.Managers;
using Alvono.Base.Base.Models.Involvement;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Base.PosTicket.Enums;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.Base.PrintObjects.TicketObjects.Refund;
using Alvono.Base.Base.ReceiptObjects;
using Alvono.Base.Base.Shared.Base;
using Alvono.Base.Base.Shared.Module.ReceiptPrint;
using Alvono.Base.Base.Utils;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PosTicket.SubItems;
using Alvono.Base.PrintObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Shared.PosLink.Config;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Paging;
using Alvono.Base.Base.PosTicket.SubItems;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.Base;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.Base.ReceiptObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class StandardPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();

            var deviceInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketDeviceInfo>();

            var (orderInfo, printCopy) = GetOrderInfoAndCopyTicket(receiptInfo);
            var IsOnlineOrder = (orderInfo != null && !orderInfo.IsOfflineOrder);
            var IsOfflineOrder = (orderInfo != null && orderInfo.IsOfflineOrder);

            // Any sale line with TicketDetails adds a centered "NotATicketHeader" banner to the
            // shared header; this must run before the header is copied into the receipt further
            // down, or the banner is lost.
            if (receiptInfo.PosTicket.GetObjectsOfType<PosTicketItemSale>().Where(x => x.TicketDetails != null).Any())
            {
                receiptInfo.Header.Add(new PrintLineText()
                {                                        
                    Center = new PrintObject { Text = $"*** {receiptInfo.Translate("NotATicketHeader")} ***" }
                });
            }

            if (!receiptInfo.IsBalanceReport && !receiptInfo.IsBalanceDeposit)
            {
                // Balance reports and deposits get no copy banner; other copies get a blank line
                // and a centered label, which is "PrintSaleInfo" for ELiterLateTicket and "COPY"
                // for every other type.
                if (receiptInfo.IsCopy)
                {
                    if (receiptInfo.PosTicket.TicketTypeEnum != TicketTypeEnum.ELiterLateTicket)
                    {
                        receiptInfo.Header.Add(new PrintLineEmpty());
                        receiptInfo.Header.AddRange(PrintLineText.FormatCenter(
                            $"*** {receiptInfo.Translate("COPY")} ***"));
                        
                    }
                    else
                    {
                        receiptInfo.Header.Add(new PrintLineEmpty());
                        receiptInfo.Header.AddRange(PrintLineText.FormatCenter(
                            $"*** {receiptInfo.Translate("PrintSaleInfo")} ***"));
                    }
                }

            }

            if (receiptInfo.LogoContent != null)
            {
                receipt.Add(new PrintLineBitmap()
                {
                    Allign = 1,
                    Bitmap = receiptInfo.LogoContent
                });
            }
            
            // Sets the top order: logo (if any), header, the stopped-sale notice (an empty list
            // for other ticket types), then blank lines.
            receipt = receipt
                .Concat(receiptInfo.Header)
                .Concat(CheckStoppedSale(receiptInfo.PosTicket, receiptInfo))
                .Concat(PrintLineBase.FormatEmptyLines())
                .ToList();

            if (receiptInfo.IsRefund)
            {
                var refundInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketRefundInfo>();
                receipt.AddRange(FormatPosTicketRefundInfo(refundInfo, receiptInfo));
            }

            // Exactly one body is chosen: online order, offline order, or the standard body when
            // there is no order info; only the standard body is followed by the reservation line.
            if( IsOnlineOrder)
            {
                OnlineOrderPrint onlineOrderPrint = new OnlineOrderPrint();
                receipt.AddRange(onlineOrderPrint.GetPrintLines(receiptInfo));
            } 
            else if (IsOfflineOrder)
            {
                OfflineOrderPrint offlineOrderPrint = new OfflineOrderPrint();
                receipt.AddRange(offlineOrderPrint.GetPrintLines(receiptInfo));
            }
            else
            {
                receipt.AddRange(new StandardBodyPrint().GetPrintLines(receiptInfo));
                receipt.AddRange(PrintLineBase.FormatEmptyLines());
                
                if (receiptInfo.PosTicket.ReservationId != null)
                {
                    receipt.AddRange(FormatPosTicketTicketingData(receiptInfo.PosTicket));
                    receipt.AddRange(PrintLineBase.FormatEmptyLines());
                }
               
            }

            // Balance deposits skip VAT and remark; for copies both come from the original ticket
            // so the reprint shows the original's values.
            if (!receiptInfo.IsBalanceDeposit)
            {
                if (receiptInfo.IsCopy)
                {
                    receipt.AddRange(new PosTicketVatPrint(printCopy.OriginalPosTicket).GetPrintLines(receiptInfo));
                    receipt.AddRange(FormatPosTicketRemark(printCopy.OriginalPosTicket, receiptInfo.PrintWidthInChars));
                    receipt.AddRange(PrintLineBase.FormatEmptyLines());
                }
                else
                {
                    receipt.AddRange(new PosTicketVatPrint(receiptInfo.PosTicket).GetPrintLines(receiptInfo));
                    receipt.AddRange(FormatPosTicketRemark(receiptInfo.PosTicket, receiptInfo.PrintWidthInChars));
                    receipt.AddRange(PrintLineBase.FormatEmptyLines());
                }
            }

            // Only the first fiscalization object is printed, taken from the original ticket on
            // copies.
            var fiscalization = receiptInfo.IsCopy
                ? printCopy.OriginalPosTicket.GetObjectsOfType<PosTicketFiscalization>().FirstOrDefault()
                : receiptInfo.PosTicket.GetObjectsOfType<PosTicketFiscalization>().FirstOrDefault();

            if (fiscalization != null)
            {
                receipt.AddRange(new FiscalizationPrint(fiscalization).GetPrintLines(receiptInfo));
                receipt.AddRange(PrintLineBase.FormatEmptyLines());
            }

            // EFT slips are read from the current ticket, even on copies; each payment must be
            // successful and carry print lines to be added, each followed by blank lines.
            var eftPayments = receiptInfo.PosTicket.GetObjectsOfType<PosTicketEftPayment>();

            if (eftPayments.Any())
            {
                eftPayments.ForEach(eftPayment =>
                {
                    if (eftPayment.Successful && eftPayment.TicketPrintLines != null)
                    {
                        receipt.AddRange(eftPayment.TicketPrintLines);
                        receipt.AddRange(PrintLineBase.FormatEmptyLines());
                    }
                });

            }

            // Flight info is looked up on the original ticket for copies and printed only when
            // present.
            var ticketInfo = receiptInfo.IsCopy
                ? printCopy.OriginalPosTicket.GetFirstOfType<PosTicketFlightInfo>()
                : receiptInfo.PosTicket.GetFirstOfType<PosTicketFlightInfo>();

            if (ticketInfo != null)
            {
                var posTicketTotal = receiptInfo.IsCopy
                    ? printCopy.OriginalPosTicket.GetFirstOfType<PosTicketTotal>()
                    : receiptInfo.PosTicket.GetFirstOfType<PosTicketTotal>();
                receipt.AddRange(FormatFlightInfo(ticketInfo, receiptInfo));

            }

            receipt.AddRange(receiptInfo.Footer);
            receipt.AddRange(PrintLineBase.FormatEmptyLines());
            receipt.AddRange(new IdentifierPrint().GetPrintLines(receiptInfo));

            // The barcode needs both a non-deposit receipt and a barcode mode other than None.
            if (!receiptInfo.IsBalanceDeposit &&
                receiptInfo.ReceiptBarcodeMode != ReceiptBarcodeEnum.None)
            {
                receipt.AddRange(PrintLineBase.FormatEmptyLines());
                receipt.AddRange(FormatBarcode(receiptInfo));
            }

            receipt.AddRange(new ExtrasPrint().GetPrintLines(receiptInfo));

            // Four blank lines are added after the extras and six more on return, giving the
            // trailing feed at the end of the receipt.
            receipt = receipt.Concat(PrintLineBase.FormatEmptyLines(4)).ToList();

            return receipt.Concat(PrintLineBase.FormatEmptyLines(6)).ToList();
        }

        /// <summary>
        /// Returns an empty list for any type other than StoppedSale, so the caller can always
        /// concatenate the result; otherwise two blank lines and a centered translated notice.
        /// </summary>
        private static List<PrintLineBase> CheckStoppedSale(Alvono.Base.PosTicket.Base.PosTicket posticket, ReceiptInfo receiptInfo)
        {
            var cancelled = posticket.TicketTypeEnum == TicketTypeEnum.StoppedSale;
            if (!cancelled)
                return new List<PrintLineBase>();

            return PrintLineBase.FormatEmptyLines(2)
                .Concat(PrintLineText.FormatCenter($"*** {receiptInfo.Translate("StoppedTransaction")} ***"))
                .ToList();
        }

        /// <summary>
        /// Produces one left-aligned line with the reservation number, using an empty text when
        /// ReservationId is null.
        /// </summary>
        private List<PrintLineBase> FormatPosTicketTicketingData(Alvono.Base.PosTicket.Base.PosTicket posTicket)
        {
            var printLines = new List<PrintLineBase>();
            printLines.Add(new PrintLineText()
            {
                Left = new PrintObject { Text = posTicket.ReservationId != null ?
                $"Reservation number: {posTicket.ReservationId}" : ""}
            });
            return printLines;
        }

        /// <summary>
        /// Returns a single bitmap line holding the barcode text, with the barcode type given as
        /// the name of the ReceiptBarcodeMode enum value.
        /// </summary>
        protected List<PrintLineBase> FormatBarcode(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>()
            {
                new PrintLineBitmap()
                {
                    Text = receiptInfo.BarcodeText,
                    BarcodeType = receiptInfo.ReceiptBarcodeMode.ToString()
                }
            };
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketRemark(Alvono.Base.PosTicket.Base.PosTicket posTicket, int printWidthInChars)
        {
            var printObjects = new List<PrintLineBase>();
            // A null or empty remark yields an empty list, so not even the separating blank line
            // is printed.
            if (!string.IsNullOrEmpty(posTicket.Remark))
            {
                printObjects.Add(PrintLineBase.EmptyLines());
                // Each piece from the split is printed on its own left-aligned line, indented by
                // two spaces.
                var lines = posTicket.Remark.Split(' ', printWidthInChars);
                for (int i = 0; i < lines.Length; i++)
                {
                    printObjects.Add(new PrintLineText()
                    {
                        Left = new PrintObject { Text = $"  {lines[i]}" }
                    });
                }
            }
            return printObjects;
        }
    }
}
