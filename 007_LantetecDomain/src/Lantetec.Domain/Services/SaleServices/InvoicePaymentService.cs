/*
 * Gets a sale's invoice PDF from the back-office API and writes it under an Invoices folder in the
 * documents path. It then opens the file on the main thread and asks the user whether printing
 * succeeded. A busy indicator runs from before the download until after the PDF is opened. The
 * method returns the user's answer, or false when the download fails.
 */
using Alvono.SaleModel;
using System.Threading.Tasks;
using System.IO;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.BosApi;

namespace Lantetec.Domain.Services.SaleServices
{
    public class InvoicePaymentService
    {
        private readonly IStorageService _storageService;
        private readonly IMainThreadService _mainThreadService;
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly IBusyService _busyService;
        private readonly IPlatformFeatures _platformFeatures;
        private readonly BosApiService _bosApiService;

        public InvoicePaymentService(IStorageService storageService, IMainThreadService mainThreadService, ILocalizer localizer, IDialogService dialogService, IBusyService busyService, IPlatformFeatures platformFeatures, BosApiService bosApiService)
        {
            _storageService = storageService;
            _mainThreadService = mainThreadService;
            _localizer = localizer;
            _dialogService = dialogService;
            _busyService = busyService;
            _platformFeatures = platformFeatures;
            _bosApiService = bosApiService;
        }         
           
        public async Task<bool> OpenInvoiceAsync(Sale sale)
        {
            // The busy indicator is stopped on the failure branch and again after the PDF opens,
            // so both paths that reach a dialog end it first.
            _busyService.Start("");
            var invoiceDirectory = Path.Combine(_storageService.MyDocumentsPath, "Invoices");
            
            // On success, result.Value holds the PDF bytes that are written to disk below.
            var result = await _bosApiService.DownloadInvoice(sale);
            if (!result.Success)
            {
                _busyService.Stop();
                await _dialogService.MessageTranslated("InvoiceDownloadFailed");
                return false;
            }

            // The folder is created on first use, because File.Create needs an existing directory.
            if (!Directory.Exists(invoiceDirectory))
            {
                Directory.CreateDirectory(invoiceDirectory);
            }                       
            
            // For order number 1234 this gives ".../Invoices/SaleInvoice_1234.pdf". File.Create
            // overwrites an earlier download of the same order.
            var invoicePath = Path.Combine(invoiceDirectory, "SaleInvoice_" + sale.OrderNumber + ".pdf");

            // The same path is rebuilt here, so it matches invoicePath.
            using (var fs = File.Create(Path.Combine(invoiceDirectory, "SaleInvoice_" + sale.OrderNumber + ".pdf")))
            {                
                await fs.WriteAsync(result.Value, 0, result.Value.Length);
            }

            // Opening the PDF is a platform UI action and is marshalled to the main thread. The
            // one-second delay keeps the busy indicator up briefly while the viewer appears.
            await _mainThreadService.InvokeOnMainThreadAsync(async () =>
            {
                await _platformFeatures.OpenPdfAsync(invoicePath);
                await Task.Delay(1000);
            });
            _busyService.Stop();         

            // The return value is the user's yes or no to the printed-successfully question.
            return await _dialogService.Confirm(_localizer.Translate("InvoiceSuccessffulyPrintedQuestion"), "");
        }

    }
}
