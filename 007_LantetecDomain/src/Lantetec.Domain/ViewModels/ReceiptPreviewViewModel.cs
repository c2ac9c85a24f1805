/*
 * Builds preview images of receipts for a dialog. A sale is converted to a pos ticket and stamped
 * with device data from the global state. The store-and-print handler turns that ticket into print
 * lines, and the print service factory renders them to bytes on a worker thread. Sale has to be
 * set before InitializeAsync runs or the paper width or font size changes, because every render
 * starts by copying it. Two commands render a sample kitchen ticket and a list of custom lines
 * that the user builds through string prompts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Modal;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Interfaces;
using static Alvono.Forms.CommandFactory;

namespace Lantetec.Domain.ViewModels
{
    public class ReceiptPreviewViewModel : InputValueDialogViewModel<object>
    {
        private readonly IGlobalState _globalState;
        private readonly IPrintServiceFactory _printServiceFactory;
        private readonly StoreAndPrintActionHandler _storeAndPrintActionHandler;
        /// <summary>
        /// Source of every ticket built here; it is read through GetPosticket each time a preview
        /// is rendered.
        /// </summary>
        private Sale _sale;
        private List<PrintLineBase> _printLines;
        private byte[] _image;
        private byte[] _customImage;
        private byte[] _testImage;
        /// <summary>
        /// Accumulates lines added through AddPrintLineCommand until the "Clear" parameter empties
        /// it; it is kept separate from PrintLines.
        /// </summary>
        private List<PrintLineBase> _customLines = new List<PrintLineBase>();
        private int _printerPaperWidth;
        private int _printerFontSize;

        public ReceiptPreviewViewModel(
            ILocalizer localizer
            , IDialogService dialogService
            , IGlobalState globalState
            , IPrintServiceFactory printServiceFactory
            , StoreAndPrintActionHandler storeAndPrintActionHandler
            , CommandFactory commandFactory) : base(localizer)
        {
            _globalState = globalState;
            _printServiceFactory = printServiceFactory;
            _storeAndPrintActionHandler = storeAndPrintActionHandler;
            PrinterPaperWidth = _printServiceFactory.PrinterPaperWidth;
            PrinterFontSize = _printServiceFactory.PrinterFontSize;
            // Subscribed after the initial width and font assignments, so those two assignments do
            // not start a render before Sale is available.
            PropertyChanged += ReceiptPreviewViewModel_PropertyChanged;
            KitchentPrintCommand = commandFactory.CreateCommand<ReceiptPreviewViewModel>(
                "KitchentPrint"
                , async () =>
                {
                    // Builds a fresh ticket from the current sale and adds a fixed sample remark
                    // and table to it; these additions stay on this ticket only.
                    PosTicket posticket = GetPosticket();
                    posticket.Remark = "Test remark";
                    posticket.Objects.Add(new PosTicketTableInfo
                    {
                        RoomName = "Room 1",
                        TableName = "Table 1",
                    });
                    var kitchenPrint = new Alvono.Base.Base.Utils.ReceiptObjects.Kitchen.KitchenPrint();
                    var lines = kitchenPrint
                        .GetPrintLines(Alvono.Base.Base.Utils.ReceiptObjects
                        .ReceiptInfo.ForKitchenPrint(
                            posticket, 
                            _globalState.Location.Number, 
                            _globalState.PrintKitchenRemarkArea, 
                            _globalState.OrderNumberPrinting));


                    // Overwrites ReceiptImage, so the main preview shows the kitchen output until
                    // the next width or font change or initialization. This render uses the
                    // overload without width and font arguments.
                    ReceiptImage = await Task.Run(() => _printServiceFactory.ConvertToBytes(lines));
                });
            AddPrintLineCommand = commandFactory.CreateCommand<ReceiptPreviewViewModel>(
              "AddPrintLine"
              , async (object line) =>
              {
                  // The command parameter picks the action. Any other value skips both cases but
                  // still re-renders the current custom lines.
                  switch (line)
                  {
                      case "PrintLine":
                          var printLine = new PrintLineText();
                          var filter = "(text;type[Bold=2,Normal=1];fontsize)";
                          var appendLine = 0;
                          // Prompts three times, for left, center and right. A cancelled prompt
                          // leaves that slot unset and the loop continues, so the line is added
                          // even when all three prompts are cancelled.
                          while (appendLine < 3)
                          {
                              var title = appendLine == 0 ? $"Left {filter}" : appendLine == 1 ? $"Center {filter}" : $"Right {filter}";
                              var input = await dialogService.GetStringInput(title, string.Empty);
                              if (appendLine == 0 && input.Success)
                              {
                                  printLine.Left = CreatePrintObject(input);
                              }
                              else if (appendLine == 1 && input.Success)
                              {
                                  printLine.Center = CreatePrintObject(input);
                              }
                              else if (appendLine == 2 && input.Success)
                              {
                                  printLine.Right = CreatePrintObject(input);
                              }
                              appendLine++;
                          }
                          _customLines.Add(printLine);
                          break;
                      case "Clear":
                          _customLines.Clear();
                          break;
                  }

                  // Renders the custom lines with the current width and font size. After "Clear"
                  // this renders an empty list.
                  CustomReceiptImage = await Task.Run(() => _printServiceFactory.ConvertToBytes(_customLines, PrinterPaperWidth, PrinterFontSize));
              });
        }

        public ICommand AddPrintLineCommand { get; }
        public ICommand KitchentPrintCommand { get; }
        public Sale Sale
        {
            get => _sale;
            set
            {
                if (Equals(_sale, value)) return;
                _sale = value;
                RaisePropertyChanged();
            }
        }
        public List<PrintLineBase> PrintLines
        {
            get => _printLines;
            set
            {
                // List<T> does not override Equals, so this compares references. Assigning a
                // different list with the same items still raises PropertyChanged.
                if (Equals(PrintLines, value)) return;
                _printLines = value;
                RaisePropertyChanged();
            }
        }
        public byte[] ReceiptImage
        {
            get => _image;
            private set
            {
                // Arrays are compared by reference, so a newly rendered image with identical bytes
                // still raises PropertyChanged and refreshes any binding.
                if (Equals(ReceiptImage, value)) return;
                _image = value;
                RaisePropertyChanged();
            }
        }
        public byte[] CustomReceiptImage
        {
            get => _customImage;
            private set
            {
                if (Equals(CustomReceiptImage, value)) return;
                _customImage = value;
                RaisePropertyChanged();
            }
        }
        public byte[] TestReceiptImage
        {
            get => _testImage;
            private set
            {
                if (Equals(TestReceiptImage, value)) return;
                _testImage = value;
                RaisePropertyChanged();
            }
        }
        public int PrinterPaperWidth
        {
            get => _printerPaperWidth;
            set
            {
                if (_printerPaperWidth == value) return;
                _printerPaperWidth = value;
                RaisePropertyChanged();
            }
        }
        public int PrinterFontSize
        {
            get => _printerFontSize;
            set
            {
                if (_printerFontSize == value) return;
                _printerFontSize = value;
                RaisePropertyChanged();
            }
        }
        public override async Task InitializeAsync()
        {
            // Lines are prepared from the sale only when nothing was assigned beforehand, so a
            // caller can preset PrintLines to preview other content.
            if (PrintLines == null)
            {
                PrintLines = PrepareLines();
            }
            // Renders with the overload that takes no width or font arguments.
            ReceiptImage = await Task.Run(() => _printServiceFactory.ConvertToBytes(PrintLines));
        }
        /// <summary>
        /// Declared async void to match the event handler signature; the caller cannot await the
        /// render it starts.
        /// </summary>
        private async void ReceiptPreviewViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(PrinterPaperWidth)) || e.PropertyName.Equals(nameof(PrinterFontSize)))
            {
                // Lines are rebuilt from the sale rather than taken from PrintLines, and
                // PrintLines itself is not updated here.
                var lines = PrepareLines();
                // Example: setting PrinterPaperWidth raises PropertyChanged, which re-renders
                // ReceiptImage with the new width and the current font size.
                ReceiptImage = await Task.Run(() => _printServiceFactory.ConvertToBytes(lines, PrinterPaperWidth, PrinterFontSize));
            }
        }
        private List<PrintLineBase> PrepareLines()
        {
            var posticket = GetPosticket();
            return _storeAndPrintActionHandler.PreparePrintPosTicket(posticket);
        }
        private PosTicket GetPosticket()
        {
            // Each call converts Sale.Copy() with the company id and then appends the device data,
            // so every render starts from a ticket of its own.
            var posticket = SaleConverter.ConvertSaleToPosTicket(Sale.Copy(), _globalState.CompanyId);
            posticket.Objects.Add(new PosTicketDeviceInfo
            {
                DeviceId = _globalState.DeviceId,
                DeviceName = _globalState.DeviceName,
                DeviceNumber = _globalState.DeviceNumber,
                Version = _globalState.LastVersion
            });
            return posticket;
        }
        /// <summary>
        /// Parses prompt text of the form text;fonttype;fontsize. For example, "Total;Bold;x" gives
        /// Text "Total", FontType parsed from "Bold", and FontSize null because "x" is not an
        /// integer.
        /// </summary>
        private static PrintObject CreatePrintObject(DialogResult<string> result)
        {
            var obj = new PrintObject();
            var value = result.Value.Split(';');
            // Split always returns at least one element, so Text is always set, including to an
            // empty string for empty input.
            if (value.Length >= 1)
            {
                obj.Text = value[0];
            }
            if (value.Length >= 2)
            {
                // An empty or unparsable type falls back to Normal. When the input has no second
                // field, FontType keeps the default of PrintObject.
                obj.FontType = value[1] != string.Empty && Enum.TryParse(value[1], out FontType fontType) ? fontType : FontType.Normal;
            }
            if (value.Length >= 3)
            {
                // The cast to int? is needed so both branches of the conditional share one type.
                // An empty or non-numeric size becomes null.
                obj.FontSize = value[2] != string.Empty && int.TryParse(value[2], out var fontSize) ? fontSize : (int?)null;
            }
            return obj;
        }
    }
}
