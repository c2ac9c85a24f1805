/*
 * Sends a finished sale to a network invoice printer as a JSON HTTP POST. PrintInvoice picks a
 * printer for the current location (asking the user when there are several), maps the Sale into a
 * PosInvoice, and posts it to the printer's address on a fixed port. A missing device, a cancelled
 * choice, a failed status or any exception all return false. Messages are shown or logged along
 * the way. One HttpClient lives as long as the service and is released in Dispose.
 */
using Alvono.Base.Common.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    public class InvoicePrinterService : IInvoicePrinterService, IDisposable
    {
        private readonly IRepository<Device> _deviceRepository;
        private readonly IVatGroupRepository _vatGroupRepository;
        private readonly ILogService _logService;
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly HttpClient _httpClient;
        private const int _port = 9800;

        public InvoicePrinterService(IRepository<Device> deviceRepository,
                                     IVatGroupRepository vatGroupRepository,
                                     ILogService logService,
                                     IGlobalState globalState,
                                     IDialogService dialogService,
                                     ILocalizer localizer)
        {
            _deviceRepository = deviceRepository;
            _vatGroupRepository = vatGroupRepository;
            _logService = logService;
            _globalState = globalState;
            _dialogService = dialogService;
            _localizer = localizer;

            // Created once per service instance and reused for every print until Dispose.
            _httpClient = new HttpClient();
        }

        public async Task<bool> PrintInvoice(Sale sale)
        {
            try
            {
                // Keeps invoice printers at the current location that have an IP address. The
                // HardwareId check runs in memory afterwards, so only devices with an empty or
                // null hardware id are used.
                var invoicePrinters = _deviceRepository.GetAll(d => d.Type == Alvono.Base.Base.Enums.DeviceTypeEnum.InvoicePrinter &&
                                                                    d.LocationId == _globalState.LocationId &&
                                                                    d.IpAddress != null)
                                                       .Where(d => string.IsNullOrEmpty(d.HardwareId))
                                                       .ToList();

                if (!invoicePrinters.Any())
                {
                    await _dialogService.MessageTranslated("InvoicePrintingNoDevice", "Message", "OK");
                    return false;
                }

                Device device;

                // A single match is used without asking the user.
                if (invoicePrinters.Count == 1)
                {
                    device = invoicePrinters.FirstOrDefault();
                }
                else
                {
                    // The user picks by device name; cancelling the selection ends the print with
                    // false and shows no message.
                    var result = await _dialogService.Select(invoicePrinters.ToList(), d => d.Name, null, _localizer.Translate("InvoicePrintingSelectDevice"));

                    if (!result.Success)
                    {
                        return false;
                    }

                    device = result.Value;
                }

                var posInvoice = Map(sale);
                var url = $"http://{device.IpAddress}:{_port}/api/invoice";
                // A non-success status does not throw; it is checked below. Connection failures
                // throw and are caught by the outer handler.
                var result2 = await _httpClient.PostAsJsonAsync(url, posInvoice);

                _logService.Information(this, $"Url: {url}, result: {result2.StatusCode}");

                // A failed status is shown to the user and also returned as false.
                if (!result2.IsSuccessStatusCode)
                {
                    await _dialogService.MessageTranslated("InvoicePrintingFailed", "Message", "OK");
                }

                return result2.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
                return false;
            }
        }

        /// <summary>
        /// Copies sale data into the printer payload. ShopPosId joins location and device number,
        /// so location 12 and device 3 give "12/3". Qty is cast to int, which truncates it, while
        /// TotalPrice uses the exact quantity. For example, Price 2.00, Qty 1.5 and Discount 0.50
        /// give Qty 1 and TotalPrice 2.50.
        /// </summary>
        private PosInvoice Map(Sale sale)
        {
            var result = new PosInvoice()
            {
                CompanyName = _globalState.CompanyName,
                TicketNumber = sale.TicketNumber,
                ShopPosId = $"{_globalState.Location.Number}/{_globalState.DeviceNumber}",
                TransactionDateTime = sale.TransactionDate,
                InvoiceLines = sale.SaleLines.Select(sl => new PosInvoiceLine
                {
                    ItemId = sl.ItemNumber.ToString(),
                    Description1 = sl.ItemDescription,
                    Qty = (int)sl.Qty,
                    UnitPrice = sl.Price,
                    VatId = sl.VatId,
                    VatGroupNumber = sl.VatGroupNumber,
                    VatPercentage = sl.VatPerc,
                    TotalPrice = (sl.Price * sl.Qty) - sl.Discount
                }).ToList(),
                PaymentLines = sale.Payments.Select(p => new PosInvoicePayment
                {
                    Amount = p.Amount,
                    Description = MapPaymentDescription(p)
                }).ToList(),
                VatLines = Alvono.Base.PosTicket.PosTicketBalanceReportVat.Sum(
                    sale.SaleLines.Select(sl => new Alvono.Base.PosTicket.PosTicketBalanceReportVat
                    {
                        Amount = sl.Amount,
                        VatAmount = TaxCalculationService.GetVatAmount(sl),
                        VatId = sl.VatId,
                        VatGroupNumber = sl.VatGroupNumber,
                        VatPerc = sl.VatPerc
                    }).ToList()).Select(v => new PosInvoiceVatLine
                {
                    VatId = v.VatId,
                    VatGroupNumber = v.VatGroupNumber,
                    VatPercentage = v.VatPerc,
                    VatDescription = (_vatGroupRepository.GetVatGroup(v.VatId)?.Description ?? string.Empty),
                    VatTotal = v.VatAmount,
                    ExlusiveTotal = v.Amount - v.VatAmount
                }).ToList()
            };

            // Without a customer, CustomerInfo stays null. Otherwise it holds three lines: name,
            // street with house number, and zip code with city.
            if (sale.Customer != null)
            {
                result.CustomerInfo = sale.Customer.Name + Environment.NewLine +
                                      sale.Customer.Streetname + " " + sale.Customer.HouseNumber + Environment.NewLine +
                                      sale.Customer.ZipCode + " " + sale.Customer.City;
            }

            return result;
        }

        /// <summary>
        /// A remark that is not blank replaces the payment type's display name as the line
        /// description.
        /// </summary>
        private string MapPaymentDescription(Payment payment)
        {
            if (!string.IsNullOrWhiteSpace(payment.Remark))
            {
                return payment.Remark;
            }

            return payment.PaymentType.DisplayName;
        }

        /// <summary>
        /// Releases the HttpClient created in the constructor; later prints would use a disposed
        /// client.
        /// </summary>
        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }

    /// <summary>
    /// Body posted to the printer; its property names become the JSON field names. Map does not
    /// fill ReportFooterText, CompanyInfoLeft or CompanyInfoRight, so they are sent at their
    /// defaults.
    /// </summary>
    public class PosInvoice
    {
        public string CompanyName { get; set; }
        public string CustomerInfo { get; set; }
        public List<PosInvoiceLine> InvoiceLines { get; set; } = new List<PosInvoiceLine>();
        public List<PosInvoiceVatLine> VatLines { get; set; } = new List<PosInvoiceVatLine>();
        public List<PosInvoicePayment> PaymentLines { get; set; } = new List<PosInvoicePayment>();
        public DateTime TransactionDateTime { get; set; }
        public long TicketNumber { get; set; }
        public string ShopPosId { get; set; }
        public string ReportFooterText { get; set; }
        public string CompanyInfoLeft { get; set; }
        public string CompanyInfoRight { get; set; }
    }

    /// <summary>
    /// Qty is an int, so fractional sale quantities arrive truncated; TotalPrice carries the exact
    /// line total after discount.
    /// </summary>
    public class PosInvoiceLine
    {
        public string ItemId { get; set; }
        public string Description1 { get; set; }
        public string Remark { get; set; }
        public int Qty { get; set; }
        public int VatId { get; set; }
        public string VatGroupNumber { get; set; }
        public decimal VatPercentage { get; set; }
        public decimal Content { get; set; }
        public bool ContentIsDecimal { get; set; }
        public string ContentDescription { get; set; }
        public decimal UnitPriceExclusive { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalPrice { get; set; }
    }

    /// <summary>
    /// One entry per combined VAT group, holding VAT and net totals.
    /// </summary>
    public class PosInvoiceVatLine
    {
        public int VatId { get; set; }
        public string VatGroupNumber { get; set; }
        public decimal VatPercentage { get; set; }
        public string VatDescription { get; set; }
        public decimal VatTotal { get; set; }
        public decimal ExlusiveTotal { get; set; }
    }

    /// <summary>
    /// Description is the payment remark or, when that is blank, the payment type name.
    /// </summary>
    public class PosInvoicePayment
    {
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public string Content { get; set; }
    }
}
