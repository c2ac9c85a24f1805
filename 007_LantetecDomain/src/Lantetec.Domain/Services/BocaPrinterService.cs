/*
 * Turns the sales lines and box-office orders of a POS ticket into printable ticket entries and
 * sends them to the first configured ticket-printer device. The constructor looks up that device
 * once and keeps its IP address and a BocaPrinter instance. PrintTickets opens the device and
 * collects entries from both sources. ConvertBocaTickets expands each entry into one print record
 * per quantity unit. PrintBocaTickets then fills the printer fields and prints each record in a
 * batch, after which the device is closed.
 */
using Alvono.Forms.Interfaces;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.Common.Enums;
using System.Collections.Generic;
using System;
using Lantetec.Domain.Interfaces;
using System.Linq;
using Alvono.Base.PosTicket;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.PosDevices;
using VeltaZa.Common.Models.VeltaZa.Enums;

namespace Lantetec.Domain.Services
{
    public class BocaPrinterService
    {
        /// <summary>
        /// Stays null until a ticket-printer device is found; it is paired with _printerIpAddress,
        /// and both are set together in InitializeBocaPrinter.
        /// </summary>
        private BocaPrinter _ticketsPrinter;
        private string _printerIpAddress = string.Empty;
        private readonly IGlobalState _globalState;
        private readonly IFileStorage _fileStorage;
        private readonly ILogService _logService;
        private readonly IItemRepository _itemRepository;
        private readonly IRepository<Device> _deviceRepository;
        private readonly Sync.ISyncWebApi _syncWebApi;
        private readonly IStorageService _storageService;
        /// <summary>
        /// True only after a device was found and it has a non-empty IP address; a device stored
        /// with an empty address leaves the service unconfigured even though the printer object
        /// exists.
        /// </summary>
        public bool IsConfigured => _ticketsPrinter != null && !string.IsNullOrEmpty(_printerIpAddress);

        public BocaPrinterService(IGlobalState globalState, IFileStorage fileStorage, ILogService logService, IItemRepository itemRepository, IRepository<Device> deviceRepository,Sync.ISyncWebApi syncWebApi,IStorageService storageService)
        {
            _globalState = globalState;
            _fileStorage = fileStorage;
            _logService = logService;
            _itemRepository = itemRepository;
            _deviceRepository = deviceRepository;
            _syncWebApi = syncWebApi;
            _storageService = storageService;
            // The bool result is discarded here, so a missing device only shows later through
            // IsConfigured.
            InitializeBocaPrinter();
        }

        /// <summary>
        /// Returns early once configured, so a repeated call keeps the device chosen first instead
        /// of querying the repository again.
        /// </summary>
        private bool InitializeBocaPrinter()
        {
            if (IsConfigured)
                return true;
            // Only the first device of type TicketPrinter is used; any further ticket printers in
            // the repository are ignored.
            var receiptPrinter = _deviceRepository.GetAll(d => d.Type == Alvono.Base.Base.Enums.DeviceTypeEnum.TicketPrinter).FirstOrDefault();
            if (receiptPrinter == null)
                return false;
            _printerIpAddress = receiptPrinter.IpAddress;
            _ticketsPrinter = new BocaPrinter(_fileStorage, _globalState, _syncWebApi);
            return true;
        }

        /// <summary>
        /// Call order on the printer is OpenDevice, then the batch work in PrintBocaTickets, then
        /// DeleteBatch and CloseDevice. The method relies on _ticketsPrinter having been created by
        /// the constructor.
        /// </summary>
        public void PrintTickets(PosTicket posTicket)
        {
            // initialize a printer
            _ticketsPrinter.OpenDevice(_printerIpAddress, "", "");

            // Stays false here, so an item whose BarcodeSymbologyId is 6 gets a QR code as its
            // first barcode when printed from this path.
            var usingDefaultTemplate = false;
            List<BocaPrintTicket> bocaPrintTickets = new List<BocaPrintTicket>();
            List<TicketingEntry> saleTicketList = new List<TicketingEntry>();
            // Returned lines and lines without ticket details are skipped before any item lookup
            // happens.
            foreach (var item in posTicket.GetObjectsOfType<PosTicketItemSale>().Where(x => !x.Returned && x.TicketDetails != null))
            {
                var itemDetails = _itemRepository.Get(item.ItemId);
                // Items marked NeverPrint produce no entry; every other PrintTicket setting is
                // treated the same here. Qty is truncated to int, so a quantity of 2.7 gives 2
                // copies.
                if (itemDetails.ItemTicketInfo.PrintTicket != PrintTicket.NeverPrint)
                    saleTicketList.Add(new TicketingEntry()
                    {
                        SalesLineTicketDetails = item.TicketDetails,
                        ItemDescription = itemDetails.Description,
                        DisplayPrice = item.Price,
                        VariantDescriprion = item.VariantDescription,
                        Qty = (int)item.Qty,
                        ItemTicketInfo = itemDetails.ItemTicketInfo,
                        ItemNumber = itemDetails.Number
                    });
            }

            // get the tickets
            foreach (var order in posTicket.GetObjectsOfType<PosTicketOrderInfo>())
            {
                if (order.Barcodes.Any()) //this will be a boxoffice ticket
                {
                    // All description, price, timeslot and memo fields come from the first barcode
                    // of the order, while Qty equals the barcode count, so each barcode later gets
                    // its own copy.
                    saleTicketList.Add(new TicketingEntry()
                    {
                        SalesLineTicketDetails = new PosTicketTicketDetails {
                            Barcodes = order.Barcodes.Select(b => b.Barcode).ToList(),
                            Timeslot = order.Barcodes.First().Timeslot
                        },
                        ItemDescription = order.Barcodes.First().ItemDescription,
                        DisplayPrice = order.Barcodes.First().Price,
                        VariantDescriprion = order.Barcodes.First().VariantDescription,
                        ItemNumber = order.Barcodes.First().ItemNumber,
                        ItemTicketInfo = new ItemTicketInfo {
                            KioskMemo = order.Barcodes.First().PrintTicketInfo
                        },
                        Qty = order.Barcodes.Count
                    });
                }
            }

            // The list created above is replaced by the converted result; usingDefaultTemplate is
            // passed on unchanged.
            bocaPrintTickets = ConvertBocaTickets(posTicket,saleTicketList);
            PrintBocaTickets(usingDefaultTemplate, bocaPrintTickets);

            // free the printer
            _ticketsPrinter.DeleteBatch();
            _ticketsPrinter.CloseDevice();
        }

        /// <summary>
        /// default template ( usingDefaultTemplate = true ) !
        /// CODE128                    20     to print product barcode
        ///  QR code                    30     to print product barcode
        ///  
        /// extended template ( usingDefaultTemplate = false )
        ///  QR code                    30     to print global barcode
        ///  CODE128                    20     to print product barcode
        /// </summary>
        /// <param name="posTicket"></param>
        /// <param name="saleTickets"></param>
        /// <returns></returns>
        private List<BocaPrintTicket> ConvertBocaTickets(PosTicket posTicket,List<TicketingEntry> saleTickets)
        {
            List<BocaPrintTicket> bocaTickets = new List<BocaPrintTicket>();

            foreach (var saleTicket in saleTickets)
            {
                // Reset for every entry, so ProductDescription2 always starts with "1 " followed
                // by the variant, for example "1 Adult".
                int i = 1;


                string productDescription2 = $"{i} {saleTicket.VariantDescriprion}";
                string productDescription = string.Empty;
                // N2 uses the current culture, so 12.25 prints as "12.25" or "12,25" depending on
                // the machine settings.
                string price = $"PRICE {GlobalConstants.CurrencyShortName} {saleTicket.DisplayPrice:N2}";
                string timeslotText = null;
                // A timeslot of exactly 00:00:01 is shown as "Open"; any other time is shown as
                // hour and minute, for example 14:30:00 gives "14:30 h".
                if (saleTicket.SalesLineTicketDetails.Timeslot != null)
                {
                    if (IsOpenTicketTimeslot(saleTicket.SalesLineTicketDetails.Timeslot))
                    {
                        timeslotText = "Open";
                    }
                    else
                    {
                        timeslotText = $"{saleTicket.SalesLineTicketDetails.Timeslot.Value:HH:mm} h";
                    }
                }
                // Package details override the earlier values: the PLU becomes a prefix, the price
                // line switches to the package total, and the start text comes from DepartingText
                // whether or not a timeslot exists.
                if (saleTicket.SalesLineTicketDetails.PackageDetails != null)
                {
                    productDescription = $"{saleTicket.SalesLineTicketDetails.PackageDetails.PackagePLU} - ";
                    price = $"TOTAL {GlobalConstants.CurrencyShortName} {saleTicket.SalesLineTicketDetails.PackageDetails.PackagePrice:N2}";
                    timeslotText = $"{saleTicket.SalesLineTicketDetails.PackageDetails.DepartingText} h";
                }

                // A package line therefore reads "<PLU> - <description> - Start time: <text> h",
                // and a plain line without a timeslot reads only the description.
                productDescription += (saleTicket.ItemDescription ?? string.Empty);
                if (!string.IsNullOrEmpty(timeslotText))
                {
                    productDescription += $" - Start time: {timeslotText}";
                }

                // Missing barcodes only produce a warning, and tickets are still generated, each
                // with an empty barcode.
                if (saleTicket.SalesLineTicketDetails.Barcodes == null || saleTicket.SalesLineTicketDetails.Barcodes.Count == 0)
                    _logService.Warning<BocaPrinterService>("No barcodes for sale: " + productDescription2, "ConvertBocaTickets");

                // One record per unit of Qty. Barcodes are matched by position, so with Qty 3 and
                // two barcodes the third copy gets an empty barcode and is printed without
                // barcodes.
                for (int k = 0; k < saleTicket.Qty; k++)
                {
                    string barcode = string.Empty;
                    if (saleTicket.SalesLineTicketDetails.Barcodes != null && saleTicket.SalesLineTicketDetails.Barcodes.Count > k)
                    {
                        barcode = saleTicket.SalesLineTicketDetails.Barcodes[k];
                    }


                    // The validity text uses the date of the timeslot even when that timeslot is
                    // the 00:00:01 "Open" marker.
                    var validTill = "open ticket";
                    if (saleTicket.SalesLineTicketDetails.Timeslot != null)
                    {
                        validTill = $"Valid on {saleTicket.SalesLineTicketDetails.Timeslot.Value:dd-MM-yyyy}";
                    }


                    var pickupLocation = string.Empty;
                    string infoText = string.Empty;
                    var sale2ticketTemplate = saleTicket.ItemTicketInfo;
                    if (sale2ticketTemplate != null)
                    {
                        infoText = sale2ticketTemplate.KioskMemo;
                    }
                    // The booking id, when present, is put in front of the transaction timestamp,
                    // giving "<id> <date time>".
                    var orderInfo = posTicket.TransactionDate.ToString("dd-MM-yyyy HH:mm");
                    if (saleTicket.SalesLineTicketDetails.BookingId != null)
                    {
                        orderInfo = $"{saleTicket.SalesLineTicketDetails.BookingId.Value} {posTicket.TransactionDate:dd-MM-yyyy HH:mm}";
                    }
                    // CashierInfo keeps only the user name up to its first space, together with
                    // the location id. BocaTemplate becomes "BocaDefaultTemplate_6.txt" for
                    // symbology 6, and it is empty when no symbology is set.
                    bocaTickets.Add(new BocaPrintTicket()
                    {
                        Barcode = barcode,
                        Price = price,
                        ProductDescription = productDescription,
                        ProductDescription2 = productDescription2,
                        ValidTill = validTill,
                        InfoText = infoText,
                        PickupLocation = pickupLocation,
                        OrderInfo = orderInfo,
                        CashierInfo  = $"By: {posTicket.UserName.Split(' ')[0]}, {posTicket.LocationId}",
                        BocaTemplate = (sale2ticketTemplate?.BarcodeSymbologyId != null ? $"BocaDefaultTemplate_{sale2ticketTemplate.BarcodeSymbologyId}.txt" : ""),
                        ItemNumber = saleTicket.ItemNumber,
                        BarcodeSymbologyId = saleTicket.ItemTicketInfo?.BarcodeSymbologyId
                    });
                }
            }

            return bocaTickets;
        }

        /// <summary>
        /// Each ticket follows NewTicket, then field assignment, then FinilizeTicket, then
        /// PrintTicket; the batch is cleared first and released after the loop, even when the list
        /// is empty.
        /// </summary>
        private void PrintBocaTickets(bool usingDefaultTemplate, List<BocaPrintTicket> bocaTickets)
        {
            _ticketsPrinter.DeleteBatch();

            if (bocaTickets.Any())
            {
                // input the ticket and print 
                foreach (var (value, index) in bocaTickets.Select((value, index) => (value, index)))
                {
                    // Begin ticket
                    _ticketsPrinter.NewTicket();


                    _ticketsPrinter.ProductInfo = value.ProductDescription;
                    _ticketsPrinter.ProductSubInfo = value.ProductDescription2;
                    _ticketsPrinter.InfoText = value.InfoText;
                    _ticketsPrinter.PlaceHolder1 = value.PickupLocation;
                    _ticketsPrinter.PlaceHolder2 = value.Price;
                    _ticketsPrinter.PlaceHolder3 = value.OrderInfo;
                    _ticketsPrinter.PlaceHolder4 = value.CashierInfo;

                    // An image lookup failure is caught and logged, so the ticket still prints
                    // without stopping the batch.
                    if (!string.IsNullOrEmpty(value.ItemNumber))
                    {
                        try
                        {
                            // Load an image
                            var imageBytes = _storageService.GetImageFromAsset(value.ItemNumber,_globalState.CountryISOCode);

                            _ticketsPrinter.Image = imageBytes;

                        }
                        catch (System.Exception)
                        {
                            _logService.Warning<BocaPrinterService>($"Can't load product image for itemNumber {value.ItemNumber}", "PrintBocaTickets");
                        }
                    }
                    // Both barcode slots and PlaceHolder5 are set only when a barcode exists;
                    // tickets without one skip all three.
                    if (!string.IsNullOrEmpty(value.Barcode))
                    {
                        // The first barcode is a QR code only when the symbology id is 6 and the
                        // extended template is in use; in every other case it is CODE128.
                        _ticketsPrinter.SetBarcode1(value.BarcodeSymbologyId.HasValue && value.BarcodeSymbologyId.Value == 6 && !usingDefaultTemplate ? PosDeviceBocaPrinter.BarcodeType.QRCODE : PosDeviceBocaPrinter.BarcodeType.CODE128, value.Barcode);
                        // The second barcode is always CODE128 with the same value as the first.
                        _ticketsPrinter.SetBarcode2(PosDeviceBocaPrinter.BarcodeType.CODE128, value.Barcode);
                        _ticketsPrinter.PlaceHolder5 = value.Barcode;
                    }

                    //Set ticket valid text
                    _ticketsPrinter.ValidText = value.ValidTill;
                    //Set number of ticket printed out of total number to print
                    _ticketsPrinter.SetTicketCount(index + 1, bocaTickets.Count);
                    // Finilize ticket data field
                    _ticketsPrinter.FinilizeTicket();

                    // Then, print data tickets
                    _ticketsPrinter.PrintTicket(true);
                }
            }

            // End
            _ticketsPrinter.ReleaseBatch();
        }

        /// <summary>
        /// Only the time part is checked, so 00:00:01 on any date counts as open, while 00:00:00 or
        /// null does not.
        /// </summary>
        private bool IsOpenTicketTimeslot(DateTime? timeslotStart)
        {
            if (timeslotStart.HasValue && timeslotStart.Value.Hour == 0 && timeslotStart.Value.Minute == 0 && timeslotStart.Value.Second == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Builds one fixed entry with two copies and symbology 6, then prints it with the default
        /// template flag set, so both of its barcodes come out as CODE128.
        /// </summary>
        private void TestPrint()
        {
            List<TicketingEntry> saleTicketList = new List<TicketingEntry>();;
            saleTicketList.Add(new TicketingEntry()
            {
                SalesLineTicketDetails = new PosTicketTicketDetails {
                    Barcodes = new List<string>() { "987654321", "987654321" }
                },
                ItemDescription = "Test item description",
                DisplayPrice = 12.25m,
                VariantDescriprion = "Adult",
                Qty= 2,
                ItemNumber = "999999",
                ItemTicketInfo = new ItemTicketInfo { 
                    Memo = "Memo",
                    ItemTitle = "Item title",
                    KioskMemo = "KioskMemo",
                    AttractionCode = "Attractionm123",
                    BarcodeSymbologyId = 6 //QR
                }
            });
            // Null is passed as the POS ticket, while ConvertBocaTickets reads TransactionDate,
            // UserName and LocationId from it for every record it builds.
            List<BocaPrintTicket> bocaTickets = ConvertBocaTickets(null, saleTicketList); //no postickets to convert for now!

            PrintBocaTickets(true, bocaTickets);
        }

        /// <summary>
        /// An intermediate shape that merges sales lines and box-office orders so
        /// ConvertBocaTickets can handle both the same way.
        /// </summary>
        internal class TicketingEntry
        {
            public PosTicketTicketDetails SalesLineTicketDetails { get; set; }
            public string ItemDescription { get; set; }
            public decimal DisplayPrice { get; set; }
            public string VariantDescriprion { get; set; }
            public int Qty { get; set; }
            public ItemTicketInfo ItemTicketInfo { get; set; }

            public string ItemNumber { get; set; }
        }
    }
}
