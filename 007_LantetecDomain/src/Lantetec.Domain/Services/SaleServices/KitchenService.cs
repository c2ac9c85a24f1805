/*
 * Assigns kitchen destinations to sale lines, hands sales to the kitchen screen service, and
 * rebuilds the kitchen printer registrations for the current location. Send rejects an empty cart
 * and otherwise works on a copy of the sale. PrepareSaleForKitchenProcess fills each line's
 * KitchenDeviceIds with screen and printer ids, chosen by kitchen group and by the KitchenPolicy
 * in the global state. The copy is then processed on a background task, and only its
 * RestorationPoint is carried back to the caller's sale. InitKitchenPrinters clears the printer
 * service's registered printers and registers the location's kitchen printer devices from the
 * repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices;

public class KitchenService
{
    private readonly IDialogService _dialogService;
    private readonly ILocalizer _localizer;
    private readonly IRepository<Device> _deviceRepository;
    private readonly IGlobalState _globalState;
    private readonly IKitchenScreenService _kitchenScreenService;
    private readonly IKitchenPrinterService _kitchenPrinterService;
    private readonly ILogService _logService;
    private readonly ILocalOrderService _localOrderService;

    public KitchenService(
        IDialogService dialogService,
        ILocalizer localizer,
        IRepository<Device> deviceRepository,
        IGlobalState globalState,
        IKitchenScreenService kitchenScreenService,
        IKitchenPrinterService kitchenPrinterService,
        ILogService logService,
        ILocalOrderService localOrderService
        )
    {
        _dialogService = dialogService;
        _localizer = localizer;
        _deviceRepository = deviceRepository;
        _globalState = globalState;
        _kitchenScreenService = kitchenScreenService;
        _kitchenPrinterService = kitchenPrinterService;
        _logService = logService;
        _localOrderService = localOrderService;
    }

    /// <summary>
    /// Shows a translated "CartIsEmpty" message and stops when the sale has no lines; otherwise the
    /// device assignment and processing are done on deltaSale rather than on the sale passed in.
    /// </summary>
    public async Task Send(Sale sale)
    {
        if (sale.SaleLines.Count == 0)
        {
            await _dialogService.Message(_localizer.Translate("CartIsEmpty"), string.Empty, string.Empty);
            return;
        }

        var deltaSale = sale.Copy();

        PrepareSaleForKitchenProcess(deltaSale);

        // ProcessSale runs on a thread-pool thread; awaiting it ensures processing has finished
        // before RestorationPoint is read back from the copy on the next line.
        await Task.Run(() =>
        {
            _kitchenScreenService.ProcessSale(deltaSale);
        });

        // Of the processed copy, only RestorationPoint is written back to the caller's sale.
        sale.RestorationPoint = deltaSale.RestorationPoint;
    }

    /// <summary>
    /// Printers count only when enabled, at the global state's LocationId and with a non-blank
    /// IpAddress; screens come unfiltered from the screen service and are matched per line by
    /// KitchenGroupId.
    /// </summary>
    public void PrepareSaleForKitchenProcess(Sale saleObject)
    {
        var kitchenScreens = _kitchenScreenService.GetKitchenScreens();
        var kitchenPrinters = _deviceRepository.GetAll(d => d.Type == DeviceTypeEnum.KitchenPrinter &&
                                                            d.LocationId == _globalState.LocationId &&
                                                            !string.IsNullOrWhiteSpace(d.IpAddress) &&
                                                            d.IsEnabled);

        foreach (var saleLine in saleObject.SaleLines)
        {
            // Lines not flagged for the kitchen get no devices, and lines that already have device
            // ids keep them unchanged, so running this twice on the same sale adds no duplicates.
            if (!saleLine.SendToKitchenScreen)
                continue;

            if (saleLine.KitchenDeviceIds != null && saleLine.KitchenDeviceIds.Any())
                continue;

            saleLine.KitchenDeviceIds ??= new List<int>();

            var filteredKitchenScreen = kitchenScreens.Where(ks => ks.KitchenGroupId == saleLine.KitchenGroupId);
            if (filteredKitchenScreen.Any())
            {
                // PrintPolicyBoth sends the line to every screen in its kitchen group; any policy
                // other than PrintPolicyBoth or Balanced takes the first matching screen.
                if (_globalState.KitchenPolicy == KitchenPolicyEnum.PrintPolicyBoth)
                {
                    saleLine.KitchenDeviceIds.AddRange(filteredKitchenScreen.Select(d => d.Id));
                }
                else if (_globalState.KitchenPolicy == KitchenPolicyEnum.Balanced)
                {
                    if (_globalState.IsProxy)
                    {
                        // Load is measured from local orders not yet finished on a kitchen screen,
                        // summing each order line's Qty per device it went to. Example: screen 3
                        // holds lines with Qty 2 and 4 and screen 5 holds none, so totals are 3→6
                        // and 5→0 and the line goes to screen 5. Screens missing from the
                        // dictionary count as 0; OrderBy is stable, so ties go to the screen
                        // listed first.
                        List<Order> parkedOrderList = _localOrderService.GetNotFinishedOnKitchenScreen();

                        var qtyPerKitchenScreenId = parkedOrderList
                            .SelectMany(o => o.OrderLines
                                .SelectMany(ol => ol.KitchenDevices
                                    .Select(d => new { DeviceId = d.Id, ol.Qty })))
                            .GroupBy(x => x.DeviceId)
                            .Select(g => new { KitchenScreenId = g.Key, Qty = g.Sum(o => o.Qty) })
                            .ToDictionary(r => r.KitchenScreenId, r => r.Qty);

                        var ordered = filteredKitchenScreen.Select(k => new
                                { KitchenScreenId = k.Id, Qty = qtyPerKitchenScreenId.ContainsKey(k.Id) ? qtyPerKitchenScreenId[k.Id] : 0, Device = k })
                            .OrderBy(r => r.Qty)
                            .ToList();

                        if (!ordered.Any())
                        {
                            _logService.Information(this, "No matching kitchen display, order will be printed!");
                        }
                        else
                        {
                            saleLine.KitchenDeviceIds.Add(ordered.First().KitchenScreenId);
                        }
                    }
                    else //Single computer -> "Balanced" = "PrintPolicyUseThis"
                    {
                        saleLine.KitchenDeviceIds.Add(filteredKitchenScreen.First().Id);
                    }
                }
                else
                {
                    saleLine.KitchenDeviceIds.Add(filteredKitchenScreen.First().Id);
                }
            }

            // Printers are assigned independently of screens, so under policies other than
            // PrintPolicyBoth a line can receive one screen id and one printer id; PrintPolicyBoth
            // adds every printer in the group.
            var filteredPrinters = kitchenPrinters.Where(kpd => kpd.KitchenGroupId == saleLine.KitchenGroupId);

            if (filteredPrinters.Any())
            {
                if (_globalState.KitchenPolicy == KitchenPolicyEnum.PrintPolicyBoth)
                {
                    saleLine.KitchenDeviceIds.AddRange(filteredPrinters.Select(d => d.Id));
                }
                else
                {
                    saleLine.KitchenDeviceIds.Add(filteredPrinters.First().Id);
                }
            }
        }
    }

    /// <summary>
    /// Existing registrations are removed first so that devices deleted or changed in the
    /// repository do not stay registered; the device query here filters only by type and location.
    /// </summary>
    public void InitKitchenPrinters()
    {
        try
        {
            foreach (var printer in _kitchenPrinterService.GetPrinters())
            {
                _kitchenPrinterService.UnregisterPrinter(printer);
            }

            var printers = _deviceRepository.GetAll()
                .Where(d => d.Type == DeviceTypeEnum.KitchenPrinter && d.LocationId == _globalState.LocationId).ToList();

            foreach (var k_printer in printers)
            {
                // Each printer has its own try block, so a parse or registration failure is logged
                // and the loop continues with the next device.
                try
                {
                    if (string.IsNullOrWhiteSpace(k_printer.IpAddress))
                    {
                        _logService.Information(this, $"Kitchen printer {k_printer.Name} has empty ip, skipping");
                        continue;
                    }

                    // ParseIpPort splits the stored address into host and port; a device whose
                    // parsed host is null or empty is skipped without a log entry.
                    var (_name, _port) = IpFormatService.ParseIpPort(k_printer.IpAddress);

                    if (!string.IsNullOrEmpty(_name))
                    {
                        _kitchenPrinterService?.RegisterPrinter(k_printer.Name, _name, _port);
                        _logService.Information(this, $"Kitchen printer {k_printer.Name} registered at {k_printer.IpAddress}");
                    }
                }
                catch (System.Exception ex)
                {
                    _logService.Exception(this, ex, message: $"Failed to register kitchen printer {k_printer.Name} at {k_printer.IpAddress}");
                }
            }
        }
        catch (System.Exception ex)
        {
            // Failures while listing or unregistering the current printers, or in the device
            // query, end the method here and are logged without being rethrown.
            _logService.Exception(this, ex);
        }
    }
}
