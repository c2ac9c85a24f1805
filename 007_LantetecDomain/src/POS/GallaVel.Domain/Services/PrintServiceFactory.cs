/*
 * Chooses the print service and the print dimensions, using an external printer device when the
 * global state names one. GetPrinter and the width properties all depend on IsExternalPrinter, and
 * the device's own settings override the sale page settings where they are set. ConvertToBytes
 * renders print lines to an image with the current paper width and font size.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class PrintServiceFactory : IPrintServiceFactory
    {
        private readonly IEnumerable<IPrintService> _printerServices;
        private readonly IGlobalState _globalState;
        private readonly IPrintConverter _printConverter;
        private readonly ISalePageSettings _salePageSettings;
        private readonly Alvono.Forms.Interfaces.IRepository<Lantetec.Domain.Data.Device> _deviceRepository;

        public PrintServiceFactory(
            IEnumerable<IPrintService> printerServices,
            IGlobalState globalState,
            IPrintConverter printConverter,
            ISalePageSettings salePageSettings, Alvono.Forms.Interfaces.IRepository<Lantetec.Domain.Data.Device> deviceRepository)
        {
            _printerServices = printerServices;
            _globalState = globalState;
            _printConverter = printConverter;
            _salePageSettings = salePageSettings;
            _deviceRepository = deviceRepository;
        }


        public IPrintService GetPrinter()
        {
            if (IsExternalPrinter)
            {
                // Matching is on the exact runtime type, so a subclass of ExternalPrinterService
                // counts as a non-external service. Either branch returns null if no registered
                // service matches.
                return _printerServices.FirstOrDefault(x => x.GetType() == typeof(ExternalPrinterService));
            }
            else
            {
                return _printerServices.FirstOrDefault(x => x.GetType() != typeof(ExternalPrinterService));
            }
        }

        /// <summary>
        /// An id of 0 or less counts as no external printer.
        /// </summary>
        public bool IsExternalPrinter => _globalState.ExternalPrinterId.HasValue && _globalState.ExternalPrinterId.Value > 0;

        public int PrintWidthInChars
        {
            get
            {
                var width = _salePageSettings.PrintWidthInChars;
                if (IsExternalPrinter)
                {
                    // The device is looked up on each read. If it is missing or has no
                    // MaxCharsPerLine, the sale page width is kept.
                    var externalDevice = _deviceRepository.GetAll(d => d.Id == _globalState.ExternalPrinterId).FirstOrDefault();
                    if (externalDevice?.MaxCharsPerLine != null)
                        width = externalDevice.MaxCharsPerLine.Value;
                }
                return width;
            }
        }

        public int PrinterPaperWidth
        {
            get
            {
                // The global state value overrides the settings value, and the external device
                // overrides both. Example: global null, settings 80 and device 58 give 58.
                int width = _globalState.PrinterPaperWidth ?? _salePageSettings.PrinterPaperWidthMillimeters;
                if (IsExternalPrinter)
                {
                    var externalDevice = _deviceRepository.GetAll(d => d.Id == _globalState.ExternalPrinterId).FirstOrDefault();
                    if (externalDevice?.PrinterPaperWidth != null)
                        width = externalDevice.PrinterPaperWidth.Value;
                }
                return width;
            }
        }

        public int PrinterFontSize => _salePageSettings.PrinterFontSize;

        public byte[] ConvertToBytes(List<PrintLineBase> printLines)
        {
            // Uses the resolved width and font size, so an external printer's paper width applies
            // to the image.
            return ConvertToBytes(printLines, PrinterPaperWidth, PrinterFontSize);
        }

        public byte[] ConvertToBytes(List<PrintLineBase> printLines, int printerPaperWidth, int printerFontSize)
        {
            return _printConverter.ConvertToImage(printLines, printerPaperWidth, printerFontSize);
        }
    }
}
