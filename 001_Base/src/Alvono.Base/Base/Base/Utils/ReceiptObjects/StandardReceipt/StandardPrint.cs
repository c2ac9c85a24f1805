/*
 * Assembles a full customer receipt from a ReceiptInfo. The first item of
 * GetOrderInfoAndCopyTicket's result selects the body: OnlineOrderPrint for online orders,
 * OfflineOrderPrint for offline ones, and StandardBodyPrint when there is no order. The second
 * item supplies the original ticket whenever IsCopy is set. Notices for copies, sale info and "not
 * a ticket" are appended in place to receiptInfo.Header. Calling this twice with the same
 * ReceiptInfo therefore repeats them. After the body come VAT and remark, fiscalization, card
 * payment slips, flight info, footer, identifiers, an optional barcode, extras and six blank
 * lines.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.SaleModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class StandardPrint : ReceiptObject
    {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var receipt = new List<PrintLineBase>();
            var posTicket = receiptInfo.PosTicket;

            // Item1 is the order info and may be null. Item2 holds the copy whose
            // OriginalPosTicket is read further down.
            var target = GetOrderInfoAndCopyTicket(receiptInfo);
            var isNetOrder = target.Item1 != null && (!target.Item1.IsOfflineOrder);
            var isOfflineOrder = target.Item1 != null && (target.Item1.IsOfflineOrder);

            // One item sale with TicketDetails is enough to add the not-a-ticket header.
            if (posTicket.GetObjectsOfType<PosTicketItemSale>().Where(x => x.TicketDetails != null).Any())
            {
                receiptInfo.Header.Add(new PrintLineText { Center = new PrintObject { Text = $"*** {receiptInfo.Translate("NotATicketHeader")} ***" } });
            }
            // Copy banners are skipped for balance reports and deposits. SaleInfo tickets get the
            // PrintSaleInfo banner instead of COPY.
            if (!receiptInfo.IsBalanceReport && !receiptInfo.IsBalanceDeposit && receiptInfo.IsCopy)
            {
                if (receiptInfo.PosTicket.TicketTypeEnum != TicketTypeEnum.SaleInfo)
                {
                    receiptInfo.Header.Add(new PrintLineEmpty(1));
                    receiptInfo.Header.AddRange(PrintLineText.FormatCenter($"*** {receiptInfo.Translate("COPY")} ***"));
                }
                else
                {
                    receiptInfo.Header.Add(new PrintLineEmpty(1));
                    receiptInfo.Header.AddRange(PrintLineText.FormatCenter($"*** {receiptInfo.Translate("PrintSaleInfo")} ***"));
                }
            }

            if (receiptInfo.LogoContent != null)
            {
                receipt.Add(new PrintLineBitmap
                {
                    Allign = 1,
                    Bitmap = receiptInfo.LogoContent
                });
            }

            // Fixes the top order: logo, header including any notices added above,
            // stopped-transaction notice, then one blank line.
            receipt = receipt.Concat(receiptInfo.Header).Concat(CheckStoppedSale(receiptInfo.PosTicket, receiptInfo)).Concat(PrintLineBase.FormatEmptyLines(1)).ToList();
            if (receiptInfo.IsRefund)
            {
                var refundInfo = receiptInfo.PosTicket.GetFirstOfType<PosTicketRefundInfo>();
                receipt.AddRange(FormatPosTicketRefundInfo(refundInfo, receiptInfo));
            }

            if (isNetOrder)
            {
                OnlineOrderPrint orderPrint = new OnlineOrderPrint();
                receipt.AddRange(orderPrint.GetPrintLines(receiptInfo));
            }
            else if(isOfflineOrder)
            {
                var offlineOrderPrint = new OfflineOrderPrint();
                receipt.AddRange(offlineOrderPrint.GetPrintLines(receiptInfo));
            }
            else
            {
                receipt.AddRange(new StandardBodyPrint().GetPrintLines(receiptInfo));
                receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
                // Reservation data appears only in the standard body branch, never for online or
                // offline orders.
                if (posTicket.ReservationId.HasValue)
                {
                    receipt.AddRange(FormatPosTicketTicketingData(posTicket));
                    receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
                }
            }

            // Deposits print no VAT block and no remark. For copies, both are taken from the
            // original ticket, so Item2 must be set whenever IsCopy is true.
            if (!receiptInfo.IsBalanceDeposit)
            {
                if (receiptInfo.IsCopy)
                {
                    receipt.AddRange(new PosTicketVatPrint(target.Item2.OriginalPosTicket).GetPrintLines(receiptInfo));
                    receipt.AddRange(FormatPosTicketRemark(target.Item2.OriginalPosTicket, receiptInfo.PrintWidthInChars));
                    receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
                }
                else
                {
                    receipt.AddRange(new PosTicketVatPrint(receiptInfo.PosTicket).GetPrintLines(receiptInfo));
                    receipt.AddRange(FormatPosTicketRemark(receiptInfo.PosTicket, receiptInfo.PrintWidthInChars));
                    receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
                }
            }

            // Uses the same copy-versus-current choice as the VAT block, so a copy reprints the
            // original's fiscalization data.
            var fiscalization = receiptInfo.IsCopy
                ? target.Item2.OriginalPosTicket.GetObjectsOfType<PosTicketFiscalization>().FirstOrDefault()
                : receiptInfo.PosTicket.GetObjectsOfType<PosTicketFiscalization>().FirstOrDefault();
            if (fiscalization != null)
            {
                receipt.AddRange(new FiscalizationPrint(fiscalization).GetPrintLines(receiptInfo));
                receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
            }

            // Card payment slips are read from the current ticket even for copies. Only successful
            // payments that carry print lines are added, each followed by a blank line.
            var eftPayments = receiptInfo.PosTicket.GetObjectsOfType<PosTicketEftPayment>();
            if (eftPayments.Any())
            {
                eftPayments.ForEach(eftPayment =>
                {
                    if (eftPayment.Successful && eftPayment.TicketPrintLines != null)
                    {
                        receipt.AddRange(eftPayment.TicketPrintLines);
                        receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
                    }
                });
            }

            var flightInfo = receiptInfo.IsCopy ? target.Item2.OriginalPosTicket.GetFirstOfType<PosTicketFlightInfo>() : receiptInfo.PosTicket.GetFirstOfType<PosTicketFlightInfo>();
            if (flightInfo != null)
            {
                receipt.AddRange(FormatFlightInfo(flightInfo, receiptInfo));
            }
            receipt.AddRange(receiptInfo.Footer);
            receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
            receipt.AddRange(new IdentifierPrint().GetPrintLines(receiptInfo));

            // The barcode is omitted for deposits and when the mode is None.
            if (!receiptInfo.IsBalanceDeposit && receiptInfo.ReceiptBarcodeMode != ReceiptBarcodeEnum.None)
            {
                receipt.AddRange(PrintLineBase.FormatEmptyLines(1));
                receipt.AddRange(FormatBarcode(receiptInfo));
            }
            receipt.AddRange(new ExtrasPrint().GetPrintLines(receiptInfo));
            receipt = receipt.Concat(PrintLineBase.FormatEmptyLines(4)).ToList();
            return receipt.Concat(PrintLineBase.FormatEmptyLines(2)).ToList();
        }



        /// <summary>
        /// Returns an empty list for every ticket type except StoppedTransaction. That type gets
        /// two blank lines and a centred translated notice.
        /// </summary>
        private static List<PrintLineBase> CheckStoppedSale(Alvono.Base.PosTicket.Base.PosTicket posticket, ReceiptInfo receiptInfo)
        {
            if (posticket.TicketTypeEnum != TicketTypeEnum.StoppedTransaction)
                return new List<PrintLineBase>();
            return PrintLineBase.FormatEmptyLines(2).Concat(PrintLineText.FormatCenter($"*** {receiptInfo.Translate("StoppedTransaction")} ***")).ToList();
        }
        /// <summary>
        /// Returns one line. For ReservationId 1234 it reads "Reservation number: 1234", and the
        /// label is not translated. Without a value, the line's text is empty.
        /// </summary>
        private List<PrintLineBase> FormatPosTicketTicketingData(Alvono.Base.PosTicket.Base.PosTicket posTicket)
        {
            var printLines = new List<PrintLineBase>();

            printLines.Add(new PrintLineText
            {
                Left = new PrintObject
                {
                    Text = posTicket.ReservationId.HasValue ? string.Format(("Reservation number: {0}"), posTicket.ReservationId) : ""
                }
            });


            return printLines;
        }

        /// <summary>
        /// The barcode type is passed as the enum member's name, and BarcodeText supplies the
        /// content.
        /// </summary>
        protected List<PrintLineBase> FormatBarcode(ReceiptInfo receiptInfo)
        {

            return new List<PrintLineBase>()
            {
               new PrintLineBitmap {
                    Text = receiptInfo.BarcodeText,
                    BarcodeType = receiptInfo.ReceiptBarcodeMode.ToString()
                }

            };
        }
        /// <summary>
        /// Prints the remark one word per line, each indented by two spaces, after a blank line. An
        /// empty or null remark produces no lines.
        /// </summary>
        protected IEnumerable<PrintLineBase> FormatPosTicketRemark(Alvono.Base.PosTicket.Base.PosTicket posTicket, int printWidthInChars)
        {
            var printLines = new List<PrintLineBase>();
            if (!string.IsNullOrEmpty(posTicket.Remark))
            {
                printLines.Add(PrintLineBase.EmptyLines(1));
                // The int argument caps the number of pieces, and the last piece keeps the rest of
                // the text. "by the window" with a cap of 2 gives "by" and "the window". Double
                // spaces produce empty pieces, which print as indent-only lines.
                var remarks = posTicket.Remark.Split(' ', printWidthInChars);
                for (var i = 0; i < remarks.Length; i++)
                {
                    printLines.Add(new PrintLineText
                    {
                        Left = new PrintObject
                        {
                            Text = $"  {remarks[i]}"
                        }
                    });
                }
            }
            return printLines;
        }
    }
}
