/*
 * Response-side message classes for the payment terminal; MessageHeader and PaymentData come from
 * the request namespace through the using directive. The only logic is in ProprietaryTags.
 * GetPrintLines decodes the base64 UTF-8 cardholder receipt text, turns line-feed and reset
 * markers into line breaks, strips the remaining '@' formatting markers and passes each line to
 * MakePrintLine. MakePrintLine reads the '@'-separated segments of a line into the left, centered
 * and right text of one PrintLineText, or returns an empty line or a Code128 barcode bitmap
 * instead.
 */
using Lantetec.Domain.Models.Request;
using System;
using System.Collections.Generic;
using System.Text;

namespace Lantetec.Domain.Models.Response
{
    public class SaleToPOIResponse
    {
        public MessageHeader MessageHeader { get; set; }
        public PaymentResponse PaymentResponse { get; set; }
        public ReversalResponse ReversalResponse { get; set; }
    }

    public class PaymentResponse
    {
        public PaymentData PaymentData { get; set; }
        public PaymentResult PaymentResult { get; set; }
        public Response Response { get; set; }
    }

    public class PaymentResult
    {
        public AmountsResp AmountsResp { get; set; }
        public PaymentInstrumentData PaymentInstrumentData { get; set; }
        /// <summary>
        /// This resolves to the ProprietaryTags below, not the request one, because a type in the
        /// enclosing namespace wins over a using directive.
        /// </summary>
        public ProprietaryTags ProprietaryTags { get; set; }
    }


    public class AmountsResp
    {
        public string AuthorizedAmount { get; set; }
        public string Currency { get; set; }
    }

    public class PaymentInstrumentData
    {
        public CardData CardData { get; set; }
    }

    public class CardData
    {
        public string MaskedPan { get; set; }
    }

    public class ProprietaryTags
    {
        /// <summary>
        /// Markers that start with '@' are handled on the whole text in GetPrintLines. AR, AM and
        /// BC lack the '@' because MakePrintLine splits on '@' first and then matches them at the
        /// start of a segment.
        /// </summary>
        const string Reset = "@RS";
        const string LineFeed = "@LF";
        const string SmallFont = "@SS";
        const string MediumFont = "@SM";
        const string LargeFont = "@SL";
        const string BitmapFromResource = "@BP";
        const string PrintingPosition = "@HT";
        const string Cryptogram = "@TC";
        const string Buffer = "@BB";
        const string AlignRight = "AR";
        const string AlignMiddle = "AM";
        const string Barcode = "BC";

        public string aid { get; set; }
        public string AuthorizationCode { get; set; }
        public string TerminalId { get; set; }
        public string SequenceNumber { get; set; }
        public string ApplicationName { get; set; }
        public string CardPresentationMethod { get; set; }
        public string Brand { get; set; }
        public string CardExpiration { get; set; }
        public string TextToPrintCardholder { get; set; }
        public DateTime ReceiptDate { get; set; }

        public List<Alvono.Base.PrintObjects.PrintLineBase> GetPrintLines()
        {
            List<Alvono.Base.PrintObjects.PrintLineBase> result = new List<Alvono.Base.PrintObjects.PrintLineBase>();

            // A null or empty value yields an empty list, never null.
            if (!string.IsNullOrEmpty(TextToPrintCardholder))
            {
                var ignores = new[] { Reset, SmallFont, MediumFont, LargeFont, BitmapFromResource, PrintingPosition, Cryptogram, Buffer };

                // Text that is not valid base64 makes Convert.FromBase64String throw
                // FormatException out of this method.
                var textToPrintCardholder = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(TextToPrintCardholder));

                // Breaks are inserted before stripping, so 'A@LFB' and 'A@RSB' both become 'A\nB'
                // and later two print lines; stripping first would delete the reset marker and
                // join them.
                textToPrintCardholder = textToPrintCardholder.Replace(LineFeed, "\n")
                                                             .Replace(Reset, "\n");
                foreach (var ignore in ignores)
                {
                    textToPrintCardholder = textToPrintCardholder.Replace(ignore, string.Empty);
                }

                // Empty pieces are kept, so 'A\n\nB' gives text, an empty line, then text, and a
                // trailing break adds one empty line.
                foreach (var line in textToPrintCardholder.Split('\n'))
                {
                    result.Add(MakePrintLine(line));
                }
            }

            return result;
        }

        static Alvono.Base.PrintObjects.PrintLineBase MakePrintLine(string line)
        {
            if (String.IsNullOrEmpty(line))
            {
                return new Alvono.Base.PrintObjects.PrintLineEmpty(1);
            }
            // Each segment is matched by a case-sensitive prefix, and a later segment of the same
            // kind overwrites an earlier one. So 'x@y' ends with Left 'y', and '@AMTotal' sets an
            // empty Left, then Center 'Total'.
            var properties = line.Split('@');
            var printLine = new Alvono.Base.PrintObjects.PrintLineText();
            foreach (var prop in properties)
            {
                if (prop.StartsWith(AlignRight))
                {
                    var right = prop.Substring(AlignRight.Length);
                    // A bare AR marker turns the whole line into one empty line, discarding any
                    // segments already read.
                    if (String.IsNullOrEmpty(right))
                    {
                        return new Alvono.Base.PrintObjects.PrintLineEmpty(1);
                    }
                    printLine.Right = new Alvono.Base.PrintObjects.PrintObject()
                    {
                        Text = right,
                        TextAlign = Alvono.Base.PrintObjects.TextAlign.Right
                    };
                }
                else if (prop.StartsWith(AlignMiddle))
                {
                    var middle = prop.Substring(AlignMiddle.Length);
                    if (String.IsNullOrEmpty(middle))
                    {
                        return new Alvono.Base.PrintObjects.PrintLineEmpty(1);
                    }
                    printLine.Center = new Alvono.Base.PrintObjects.PrintObject()
                    {
                        Text = middle,
                        TextAlign = Alvono.Base.PrintObjects.TextAlign.Center
                    };
                }
                else if (prop.StartsWith(Barcode))
                {
                    var barcode = prop.Split(';');
                    // 'BC;12345' splits into two parts and returns a centered Code128 line for
                    // '12345', dropping the other segments; any other part count ignores the
                    // segment and the loop goes on.
                    if (barcode.Length == 2)
                    {
                        return new Alvono.Base.PrintObjects.PrintLineBitmap()
                        {
                            Allign = (int)Alvono.Base.PrintObjects.TextAlign.Center,
                            BarcodeType = "Code128",
                            Text = barcode[1],
                        };
                    }
                }
                else
                {
                    printLine.Left = new Alvono.Base.PrintObjects.PrintObject()
                    {
                        Text = prop,
                        TextAlign = Alvono.Base.PrintObjects.TextAlign.Left
                    };
                }
            }
            return printLine;
        }


    }

    public class Response
    {
        public string Result { get; set; }
        public string ErrorCondition { get; set; }
        public string AdditionalResponse { get; set; }
    }

    public class ReversalResponse
    {
        public POIData POIData { get; set; }
        public Response Response { get; set; }
    }

    public class POIData
    {
        public POITransactionID POITransactionID { get; set; }
    }

    public class POITransactionID
    {
        /// <summary>
        /// This TimeStamp is a DateTime, whereas the request's SaleTransactionID carries its
        /// TimeStamp as a string.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        public string TransactionID { get; set; }
    }
}
