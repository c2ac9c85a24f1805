/*
 * Saves the chosen receipt printer under the "Printer" local preference and lets the user pick one
 * from the USB printers found. GetPrinterName treats a missing value and the stored "NoPrinter"
 * marker alike and returns null for both. ChoosePrinterAsync asks only when nothing is stored or
 * forceShow is true. Once a name or the marker is saved, later calls return without asking.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.Services;

using Lantetec.Domain.Interfaces;

namespace Alvono.Forms.UWP
{
    public class UWPPrinterResolver : IPrinterResolver
    {
        public string GetPrinterName()
        {
            var name = new UwpLocalPreferencesService().Get("Printer");
            // The marker is stored untranslated, so this check uses the plain "NoPrinter" text.
            if (name == null || name.Equals("NoPrinter"))
            {
                return null;
            }
            return name;
        }
        public async Task ChoosePrinterAsync(IDependencyBuilder dependencyBuilder, bool forceShow = false)
        {
            var localPreferencesService = new UwpLocalPreferencesService();

            var localizer = dependencyBuilder.Resolve<ILocalizer>();
            var globalState = dependencyBuilder.Resolve<IGlobalState>();
            var logger = dependencyBuilder.Resolve<ILogService>();
            var busyService = dependencyBuilder.Resolve<IBusyService>();

            var printer = localPreferencesService.Get("Printer");
            var noPrinter = "NoPrinter";
            // A null value means no choice was saved. A cancelled dialog also saves nothing, so
            // the prompt comes back on the next call.
            if (printer == null || forceShow == true)
            {
                var dialogService = dependencyBuilder.Resolve<IDialogService>();
                try
                {
                    await busyService.Start("Looking for USB printers");
                    var usbPrinterService = new EscUsbPrinterService();
                    var list = (await usbPrinterService.GetPrinters()).ToList();
                    await busyService.Stop();
                    if (list.Any())
                    {
                        // The translated no-printer entry is offered as an extra choice. Picking
                        // it stores the untranslated marker, so GetPrinterName can still recognise
                        // it.
                        list.Add(localizer.Translate(noPrinter));
                        var result = await dialogService.Select(list, title: localizer.Translate("SelectPrinter"));
                        if (result.Success)
                        {
                            if (result.Value.Equals(localizer.Translate(noPrinter)))
                            {
                                localPreferencesService.Set("Printer", noPrinter);
                                logger.Information<UWPPrinterResolver>("No printer is selected.", nameof(ChoosePrinterAsync));
                            }
                            else
                            {
                                var selectedPrinter = list.First(x => x.Equals(result.Value));
                                localPreferencesService.Set("Printer", selectedPrinter);
                                logger.Information<UWPPrinterResolver>($"Printer {selectedPrinter} is selected.", nameof(ChoosePrinterAsync));
                            }
                        }
                    }
                    else
                    {
                        // With no USB printers found, the marker is saved without showing a
                        // dialog, so later calls skip the search unless forceShow is set.
                        localPreferencesService.Set("Printer", noPrinter);
                        logger.Information<UWPPrinterResolver>("No printer is selected.", nameof(ChoosePrinterAsync));
                    }
                }
                catch (Exception e)
                {
                    logger.Exception<UWPPrinterResolver>(e, false, nameof(ChoosePrinterAsync));
                }
                finally
                {
                    // This runs even when the search or the dialog throws, so the busy indicator
                    // is cleared. Exceptions are logged, not rethrown.
                    await busyService.Stop();
                }
            }
        }
    }
}
