/*
 * Turns one POS ticket into printer lines for admission tickets, with one full ticket block for
 * each order barcode and for each unit sold. FormatTicket(PosTicket) reads the first receipt
 * configuration and builds header and footer lines from it. It fills their placeholders once,
 * builds a terminal, date and ticket-number identifier, and passes all of these to
 * FormatPosTicketTickets. That method makes a TicketInfo for each printable ticket and sends each
 * through the private FormatTicket overload, which lays out the block. The same header, footer and
 * identifier lists are appended to every block, so their text is settled before the loop starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Common.Enums;
using Alvono.Base.Enum;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    public class TicketFormatService
    {
        private readonly IReceiptConfigurationRepository _receiptConfigurationRepository;
        private readonly ILocalizer _localizer;
        private readonly IStorageService _storageService;
        private readonly IGlobalState _globalState;
        /// <summary>
        /// Wrap width for the memo text, passed as both width arguments to WrapText.
        /// </summary>
        private short _charsInLine = 32;

        public TicketFormatService(IReceiptConfigurationRepository receiptConfigurationRepository, ILocalizer localizer, IStorageService storageService, IGlobalState globalState)
        {
            _receiptConfigurationRepository = receiptConfigurationRepository;
            _localizer = localizer;
            _storageService = storageService;
            _globalState = globalState;
        }

        /// <summary>
        /// Returns null when the POS ticket carries refund info, so callers must handle null.
        /// Otherwise it returns the lines, which is an empty list when there are no online orders
        /// and no item sales with ticket details.
        /// </summary>
        public List<PrintLineBase> FormatTicket(PosTicket posTicket)
        {
            // The configuration may be null; the header and footer then start as empty lists.
            var receiptConfig = _receiptConfigurationRepository.GetFirst();
            var logo = receiptConfig?.LogoFileContent;
            // With no device info the number is 0, which the identifier prints as "000".
            var deviceNumber = posTicket.GetObjectsOfType<PosTicketDeviceInfo>().FirstOrDefault()?.DeviceNumber ?? 0;
            var copyTicketInfo = posTicket.GetObjectsOfType<PosTicketPrintCopy>().FirstOrDefault();
            var isCopy = copyTicketInfo != null;
            var posTicketRefund = posTicket.GetObjectsOfType<PosTicketRefundInfo>().FirstOrDefault();
            var orderTickets = posTicket.GetObjectsOfType<PosTicketOrderInfo>().Any();

            //dont print refund, print only original ticket
            if (posTicketRefund != null)
            {
                return null;
            }

            // Header rows are sorted by Order, and each becomes centered text or a blank line
            // through MapConfigRowToPrintLine.
            var ticketHeader = receiptConfig?.ReceiptConfigurationRows.Where(c => c.Type == ReceiptConfigurationRowTypeEnum.Header).OrderBy(x => x.Order).Select(c => MapConfigRowToPrintLine(c)).ToList() ?? new List<PrintLineBase>();
            // Footer lines come from Body rows, leaving out rows whose RawText begins with
            // "Location". Rows with null RawText are kept and print as blank lines.
            var ticketFooter = receiptConfig?.ReceiptConfigurationRows.Where(c => c.Type == ReceiptConfigurationRowTypeEnum.Body && (c.RawText == null || !c.RawText.StartsWith("Location"))).OrderBy(x => x.Order).Select(c => MapConfigRowToPrintLine(c)).ToList() ?? new List<PrintLineBase>();

            // For a copy, the identifier shows the original ticket's date and number, so a reprint
            // carries the same identifiers as the first print.
            var identifier = CreateIdentifier(isCopy ? copyTicketInfo.OriginalPosTicket : posTicket, deviceNumber);

            // Placeholders are replaced before the fixed header lines below are added, so those
            // lines are never scanned for tokens.
            ReplacePlaceholders(ticketHeader, posTicket);
            ReplacePlaceholders(ticketFooter, posTicket);

            ticketHeader.Add(new PrintLineText()
            {
                Center = new PrintObject() { Text = "*** TICKET ***" }
            });

            // This literal text is added as it is, without going through the localizer.
            if (posTicket.TicketTypeEnum == TicketTypeEnum.PrintTickets)
            {
                ticketHeader.Add(new PrintLineEmpty(1));
                ticketHeader.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = "TicketPreviewPrinted" }
                });
                ticketHeader.Add(new PrintLineEmpty(1));
            }

            return FormatPosTicketTickets(logo, ticketHeader, ticketFooter, identifier, posTicket).ToList();
        }

        /// <summary>
        /// Builds three label/value column groups with label widths 23, 54 and 23. For example,
        /// location number 12 with device 7 gives "12/007", and ticket number 42 gives "000042". A
        /// missing translation falls back to an empty label.
        /// </summary>
        private List<PrintLineBase> CreateIdentifier(PosTicket posTicket, long deviceNumber)
        {
            PrintLineColumns identifier = new PrintLineColumns();
            identifier.Columns.Add(new List<PrintColumn>()
            {
                new PrintColumn()
                {
                    Text = _localizer.Translate("Term") ?? "",
                    TextAlign = TextAlign.Left,
                    Width = 23
                },
                new PrintColumn()
                {
                    Text = $"{_globalState.Location.Number}/{deviceNumber.ToString("D3")}",
                    TextAlign = TextAlign.Left
                }
            });
            identifier.Columns.Add(new List<PrintColumn>()
            {
                new PrintColumn()
                {
                    Text = _localizer.Translate("Date") ?? "",
                    TextAlign = TextAlign.Left,
                    Width = 54
                },
                new PrintColumn()
                {
                    Text = posTicket.TransactionDate.ToString("dd/MM/yyyy") + " " + posTicket.TransactionDate.ToString("HH:mm"),
                    TextAlign = TextAlign.Left
                }
            });
            identifier.Columns.Add(new List<PrintColumn>()
            {
                new PrintColumn()
                {
                    Text = _localizer.Translate("Ticket") ?? "",
                    TextAlign = TextAlign.Right,
                    Width = 23
                },
                new PrintColumn()
                {
                    Text = posTicket.TicketNumber.ToString("D6"),
                    TextAlign = TextAlign.Right
                }
            });

            return new List<PrintLineBase>() { identifier };
        }
        /// <summary>
        /// Online order barcodes are laid out first, then item sales. For a copy, orders are read
        /// from the original ticket, but item sales are always read from the ticket passed in.
        /// Offline orders are skipped.
        /// </summary>
        private List<PrintLineBase> FormatPosTicketTickets(byte[] logo, List<PrintLineBase> header, List<PrintLineBase> footer, List<PrintLineBase> identifier, PosTicket posTicket)
        {
            var copyTicketInfo = posTicket.GetObjectsOfType<PosTicketPrintCopy>().FirstOrDefault();
            var isCopy = copyTicketInfo != null;
            var resultLines = new List<PrintLineBase>();

            // Only sales with ticket details produce tickets, so the later code can read
            // TicketDetails without a null check.
            var itemSales = posTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.TicketDetails != null).ToList();
            var orderTickets = isCopy ? copyTicketInfo.OriginalPosTicket.GetObjectsOfType<PosTicketOrderInfo>().Where(o => !o.IsOfflineOrder).ToList() :posTicket.GetObjectsOfType<PosTicketOrderInfo>().Where(o => !o.IsOfflineOrder).ToList();

            if (orderTickets.Any())
            {
                foreach (var order in orderTickets)
                {
                    foreach (var barcode in order.Barcodes)
                    {
                        var item = new TicketInfo()
                        {
                            ItemDescription = barcode.ItemDescription,
                            VariantDescription = barcode.VariantDescription,
                            ValidTimeInMinutes = barcode.ValidTimeInMinutes,
                            KioskMemo = barcode.PrintTicketInfo,
                            Price = barcode.Price,
                            Barcode = barcode.Barcode,
                            Timeslot = barcode.Timeslot,
                            IsOpenTicket = barcode.IsOpenTicket
                        };
                        // The image is looked up by item number and country code; a null result
                        // leaves out the image section of the block.
                        resultLines.AddRange(FormatTicket(header, footer, identifier, item, posTicket.TransactionDate, _storageService.GetImageFromAsset( barcode.ItemNumber.ToString(), _globalState.CountryISOCode), isCopy));
                    }
                }
            }
            if (itemSales.Any())
            {
                foreach (var itemSale in itemSales)
                {
                    // Prints one ticket per unit, and the i-th unit takes the i-th barcode when
                    // there is one. For example, Qty 3 with two barcodes gives a third ticket with
                    // an empty barcode. A Qty of 0 or less prints nothing.
                    for (int i = 0; i < itemSale.Qty; i++)
                    {
                        var item = new TicketInfo()
                        {
                            ItemDescription = itemSale.ItemDescription,
                            VariantDescription = itemSale.VariantDescription,
                            ValidTimeInMinutes = itemSale.TicketDetails.ValidTimeInMinutes,
                            KioskMemo = itemSale.TicketDetails.KioskMemo,
                            Price = itemSale.Price,
                            Barcode = itemSale.TicketDetails.Barcodes.Count > i ? itemSale.TicketDetails.Barcodes[i] : "",
                            Timeslot = itemSale.TicketDetails.Timeslot,
                            IsOpenTicket = itemSale.TicketDetails.IsOpenTicket,
                            BarcodeSymbologyId = itemSale.TicketDetails.BarcodeSymbologyId
                        };

                        resultLines.AddRange(FormatTicket(header, footer, identifier, item, posTicket.TransactionDate, _storageService.GetImageFromAsset(itemSale.ItemNumber.ToString(), _globalState.CountryISOCode), isCopy));
                    }
                }
            }

            // The two trailing blank lines are added only when at least one ticket was laid out,
            // so an empty result stays empty.
            if (resultLines.Any())
                resultLines.Add(new PrintLineEmpty(2));

            return resultLines;
        }

        /// <summary>
        /// Lays out one ticket in a fixed order: optional image, header, copy marker, description,
        /// variant, validity, memo, price, barcode, footer, identifier, and finally four blank
        /// lines.
        /// </summary>
        private List<PrintLineBase> FormatTicket(List<PrintLineBase> header, List<PrintLineBase> footer, List<PrintLineBase> identifier, TicketInfo ticketInfo, DateTime transactionDate, byte[] image, bool isCopy)
        {
            var posTicketLines = new List<PrintLineBase>();

            if (image != null)
            {
                posTicketLines.Add(new PrintLineEmpty(1));
                posTicketLines.Add(new PrintLineBitmap()
                {
                    Allign = 1,
                    Bitmap = image
                });
            }

            posTicketLines.Add(new PrintLineEmpty(1));

            if (header.Count > 0)
            {
                posTicketLines.AddRange(header);
                posTicketLines.Add(new PrintLineEmpty(1));
            }

            if (isCopy)
            {
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = $"*** {_localizer.Translate("COPY") + " ***"}" }
                });
                posTicketLines.Add(new PrintLineEmpty(1));
            }

            posTicketLines.Add(new PrintLineText()
            {
                Left = new PrintObject() { Text = ticketInfo.ItemDescription ?? "" }
            });

            // Open tickets show the timeslot date without a time.
            var format = ticketInfo.IsOpenTicket ? "dd MMMM" : "dd MMMM HH:mm";

            // Each block stands for one unit, hence the leading "1 ". The timeslot, if any, is
            // added after the variant description.
            posTicketLines.Add(new PrintLineText()
            {
                Left = new PrintObject
                {
                    Text = "1 " + ticketInfo.VariantDescription + (!ticketInfo.Timeslot.HasValue ? "" : $" {ticketInfo.Timeslot.Value.ToString(format)}")
                }
            });
            posTicketLines.Add(new PrintLineEmpty(1));

            // A timeslot takes precedence over ValidTimeInMinutes, and only one of the two
            // validity sections is printed.
            if (ticketInfo.Timeslot.HasValue)
            {
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = "VALID ON" }
                });
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = ticketInfo.Timeslot.Value.ToString("dd MMM") ?? "", FontType = FontType.FontB }
                });
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = $"{ticketInfo.Timeslot.Value.DayOfWeek}", FontType = FontType.FontB }
                });
                // Open tickets print "open ticket" in place of the slot time.
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = !ticketInfo.IsOpenTicket ? (ticketInfo.Timeslot.Value.ToString("HH:mmm tt") ?? "") : "open ticket", FontType = FontType.FontB }
                });
                posTicketLines.Add(new PrintLineEmpty(1));
            }
            else if (ticketInfo.ValidTimeInMinutes.HasValue)
            {
                // Expiry is the transaction time converted to local time plus the valid minutes.
                // For example, 90 minutes from a 10:00 transaction prints 11:30. ToLocalTime
                // leaves a Local-kind value unchanged.
                var expiryDate = transactionDate.ToLocalTime().AddMinutes((double)ticketInfo.ValidTimeInMinutes);

                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = "EXPIRES" }
                });
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = expiryDate.ToString("dd MMM") ?? "" }
                });
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = $"{expiryDate.DayOfWeek}" }
                });
                posTicketLines.Add(new PrintLineText()
                {
                    Center = new PrintObject() { Text = expiryDate.ToString("hh:mmm tt") ?? "" }
                });
                posTicketLines.Add(new PrintLineEmpty(1));
            }

            // A memo that is empty or only whitespace is skipped. Trailing CR/LF is trimmed before
            // wrapping, while line breaks inside the memo are kept.
            if (!string.IsNullOrWhiteSpace(ticketInfo.KioskMemo))
            {
                posTicketLines.AddRange(FormatLongTextCenter(ticketInfo.KioskMemo.TrimEnd('\r', '\n')));
                posTicketLines.Add(new PrintLineEmpty(1));
            }

            // The price is shown with two decimals after the currency short name, so 12.5 prints
            // as "12.50".
            posTicketLines.Add(new PrintLineText()
            {
                Center = new PrintObject() { Text = "Price:" + "   " + GlobalConstants.CurrencyShortName + $" {ticketInfo.Price.ToString("0.00")}" }
            });
           
            posTicketLines.Add(new PrintLineEmpty(1));
            // The barcode goes out as a bitmap line whose symbology comes from GetBarcodeType. A
            // null barcode is sent as an empty string.
            posTicketLines.Add(new PrintLineBitmap()
            {
                Text = ticketInfo.Barcode ?? "", 
                BarcodeType = GetBarcodeType(ticketInfo.BarcodeSymbologyId), 
                PureBarcode = false
            });

            posTicketLines.Add(new PrintLineEmpty(1));

            if (footer.Count > 0)
            {
                posTicketLines.AddRange(footer);
                posTicketLines.Add(new PrintLineEmpty(1));
            }

            // The same identifier line object is appended to every ticket block.
            posTicketLines.AddRange(identifier);
            posTicketLines.Add(new PrintLineEmpty(4));

            return posTicketLines;
        }

        /// <summary>
        /// Changes the lines in place. Only objects whose exact type is PrintLineText are
        /// processed, so subclasses and blank lines are left untouched. Each non-null Center, Left
        /// and Right text is processed.
        /// </summary>
        protected void ReplacePlaceholders(List<PrintLineBase> lines, PosTicket posTicket)
        {
            lines.ForEach(l =>
            {
                if (l.GetType() == typeof(PrintLineText))
                {
                    var lt = l as PrintLineText;
                    if (lt?.Center?.Text != null)
                    {
                        lt.Center.Text = ReplaceValues(lt.Center.Text, posTicket);
                    }
                    if (lt?.Left?.Text != null)
                    {
                        lt.Left.Text = ReplaceValues(lt.Left.Text, posTicket);
                    }
                    if (lt?.Right?.Text != null)
                    {
                        lt.Right.Text = ReplaceValues(lt.Right.Text, posTicket);
                    }
                }
            });
        }

        /// <summary>
        /// Yields lazily, one centered line for each wrapped segment.
        /// </summary>
        private IEnumerable<PrintLineBase> FormatLongTextCenter(string text)
        {
            var descriptionParts = PosDevices.TextWrapper.WrapText(text, _charsInLine, _charsInLine).ToArray();

            for (int i = 0; i < descriptionParts.Length; i++)
            {
                yield return new PrintLineText()
                {
                    Center = new PrintObject() { Text = descriptionParts[i] }
                };
            }
        }

        /// <summary>
        /// The tokens are replaced one after another, so text inserted by an earlier replacement is
        /// also scanned by the later ones. The transaction date uses the default DateTime format,
        /// while the current date is read at the moment of replacement. The "#TYPE" token always
        /// becomes the fixed ticket banner.
        /// </summary>
        private string ReplaceValues(string text, PosTicket posTicket)
        {
            text = text.Replace("#LOCATION_ID", _globalState.LocationId.ToString());
            text = text.Replace("#LOCATION_NAME", _globalState.LocationName);
            text = text.Replace("#TRANSACTION_DATE", posTicket.TransactionDate.ToString());
            text = text.Replace("#TICKET_NUMBER", posTicket.TicketNumber.ToString());
            text = text.Replace("#CURRENT_DATE", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            text = text.Replace("#USER_ID", posTicket.UserId.ToString() ?? "");
            text = text.Replace("#USER_NAME", posTicket.UserName ?? "");
            text = text.Replace("#TYPE", "*** Ticket ***");

            return text;
        }

        /// <summary>
        /// A null or whitespace-only RawText becomes one blank line, which keeps configured spacing
        /// rows as vertical gaps.
        /// </summary>
        private Alvono.Base.PrintObjects.PrintLineBase MapConfigRowToPrintLine(Lantetec.Domain.Data.ReceiptConfigurationRow c)
        {
            if (!String.IsNullOrWhiteSpace(c.RawText))
            {
                return new PrintLineText()
                {
                    Center = new PrintObject()
                    {
                        Text = c.RawText
                    }
                };
            }
            return new PrintLineEmpty(1);
        }

        /// <summary>
        /// Only the id 3 selects "code128"; null and every other value fall back to "qrcode".
        /// </summary>
        private string GetBarcodeType(int? barcodeSymbologyId)
        {
            if (barcodeSymbologyId.HasValue && barcodeSymbologyId == 3)
                return "code128";

            return "qrcode";
        }
    }

    /// <summary>
    /// Holds what one printed ticket block needs, taken from either an order barcode or one unit of
    /// an item sale. BarcodeSymbologyId is set only on the item-sale path, so tickets from order
    /// barcodes always get a QR code.
    /// </summary>
    class TicketInfo
    {
        public string ItemDescription { get; set; }
        public string VariantDescription { get; set; }
        public int? ValidTimeInMinutes { get; set; }
        public string KioskMemo { get; set; }
        public decimal Price { get; set; }
        public string Barcode { get; set; }
        public DateTime? Timeslot { get; set; }
        public bool IsOpenTicket { get; set; }
        public int? BarcodeSymbologyId { get; set; }
    }
}
