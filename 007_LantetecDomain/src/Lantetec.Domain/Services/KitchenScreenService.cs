/*
 * Sends the new lines of a sale to kitchen screens over HTTP. When a screen is missing or refuses
 * an order, it prints a kitchen receipt instead, on a network kitchen printer or on the default
 * printer. ProcessPosTicket_Internal groups the sale's delta lines by kitchen device id and
 * refills sale.SaleLines with one group at a time. It marks lines a screen accepted as Started in
 * the local order store. Process pushes locally changed kitchen states to the back-office API and
 * then notifies websocket clients. MoveOrderToKitchenScreen and DisableKitchenScreenWithResend
 * rebuild a sale from a stored order's serialized data and run it through the same routing.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.Base.Utils.ReceiptObjects.Kitchen;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using QuabeZo.Shared.Models.Orders;
using PrintObjects = Alvono.Base.PrintObjects;
using WebSocketCommunication = Alvono.Base.WebSocketCommunication;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Keeps no state besides the injected services; device lists and location settings are read
    /// from the repository and global state on each routing call rather than cached.
    /// </summary>
    public class KitchenScreenService : IKitchenScreenService
    {
        private readonly ILogService _logService;
        private readonly IRepository<Device> _deviceRepository;
        private readonly IGlobalState _globalState;
        private readonly IWebSocketService _webSocketService;
        private readonly BosApiService _bosApiService;
        private readonly IKitchenPrinterService _kitchenPrinterService;
        private readonly IPrintServiceFactory _printServiceFactory;
        private readonly ILocalOrderService _localOrderService;

        public KitchenScreenService(
            ILogService logService,
            IRepository<Device> deviceRepository,
            IGlobalState globalState,
            IWebSocketService webSocketService,
            BosApiService webApiVeltaZaService,
            IKitchenPrinterService kitchenPrinterService,
            IPrintServiceFactory printServiceFactory,
            ILocalOrderService localOrderService)
        {
            _logService = logService;
            _deviceRepository = deviceRepository;
            _globalState = globalState;
            _webSocketService = webSocketService;
            _bosApiService = webApiVeltaZaService;
            _kitchenPrinterService = kitchenPrinterService;
            _printServiceFactory = printServiceFactory;
            _localOrderService = localOrderService;
        }
        /// <summary>
        /// Only lines the API confirms have their changed flag cleared, so a failed update stays
        /// flagged and is picked up again by the next call. The websocket notification is sent even
        /// when there were no changed orders or every update failed.
        /// </summary>
        public async Task Process()
        {
            var changedOrders = _localOrderService.GetChangedOnKitchenScreen();
            foreach (var order in changedOrders)
            {
                foreach (var ol in order.OrderLines)
                {
                    // The cast requires PosTicketGuid to hold a value; if it is empty the
                    // exception leaves the loop and skips the websocket message.
                    var isUpdated = await _bosApiService.UpdateKitchenState((Guid)order.PosTicketGuid, ol.Guid, ol.KitchenState);
                    if (isUpdated)
                    {
                        _localOrderService.ClearKitchenStateChangedFlag(ol.Guid);
                    }
                }
            }
            _webSocketService.Send(WebSocketCommunication.WebSocketMessageAction.KitchenStateChanged);
        }
        /// <summary>
        /// ProcessPosTicket_Internal is synchronous, so this runs the routing to completion; it
        /// discards the returned screen ids, and errors are logged inside rather than thrown.
        /// </summary>
        public void ProcessPosTicket(PosTicket ticket)
        {
            Sale sale = PosTicketConverter.ConvertPosTicketToSale(ticket);
            _ = ProcessPosTicket_Internal(sale);
        }
        public void ProcessSale(Sale sale)
        {
            // The given sale is modified in place: afterwards its SaleLines hold only the last
            // routed group and its RestorationPoint is replaced.
            _ = ProcessPosTicket_Internal(sale);
        }
        /// <summary>
        /// Returns the ids of kitchen screens that accepted an order. For example, delta line A
        /// with devices 1 and 2 and line B with device 2 give device 1 the lines [A] and device 2
        /// the lines [A, B]. If screen 1 accepts and device 2 is a printer, the result is [1] and
        /// device 2's lines are printed.
        /// </summary>
        public List<int> ProcessPosTicket_Internal(Sale sale)
        {
            List<int> sentToKitchenScreenIds = new List<int>();
            try
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                // Kitchen printers are limited to the current location, a non-blank IP address and
                // enabled devices, matching the filters GetKitchenScreens uses for screens.
                var kitchenPrinterDevices = _deviceRepository.GetAll(d => d.Type == DeviceTypeEnum.KitchenPrinter && d.LocationId == _globalState.LocationId && !string.IsNullOrWhiteSpace(d.IpAddress) && d.IsEnabled);
                _logService.Information<SaleStorageService>($"GetKitchenPrinterDevices - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                var kitchenScreens = GetKitchenScreens();
                _logService.Information<SaleStorageService>($"GetKitchenScreens - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                // Only the delta lines are routed; sale.SaleLines is refilled from this collection
                // for each target device.
                var saleLines = sale.Delta;

                // With no delta lines, the method returns an empty list before touching
                // RestorationPoint.
                if (saleLines.Count < 1) return sentToKitchenScreenIds;

                // A line naming several devices is sent to each of them; Distinct ensures each
                // device gets one order even when many lines name it.
                var uniqueKitchenScreenIds = saleLines.SelectMany(sl => sl.KitchenDeviceIds).Distinct();
                if (uniqueKitchenScreenIds.Any())
                {
                    foreach (var kitchenDeviceId in uniqueKitchenScreenIds)
                    {
                        // Clearing first makes the converter and the DTO below see only the lines
                        // for this device, not lines left over from the previous device.
                        sale.SaleLines.Clear();
                        saleLines.Where(sl => sl.KitchenDeviceIds.Contains(kitchenDeviceId)).ForEach(sl =>
                        {
                            sale.SaleLines.Add(sl);
                        });
                        // The ticket is built before the screen attempt because the printing
                        // fallback below needs it whenever the screen is absent or refuses.
                        PosTicket ticket = SaleConverter.ConvertSaleToPosTicket(sale, _globalState.CompanyId);
                        ticket.Objects.Add(new PosTicketDeviceInfo { DeviceNumber = _globalState.DeviceNumber });
                        // A device id may belong to a screen, a printer or neither; ids not found
                        // among enabled screens at this location go to printing.
                        Device ks = kitchenScreens.FirstOrDefault(ks => ks.Id == kitchenDeviceId);
                        if (ks != null)
                        {
                            // OrderState is Deleted for a refund, otherwise Finished for a
                            // finished sale, otherwise InProgress. Every line starts in the None
                            // kitchen state, and SaleData carries the sale already filtered to
                            // this device's lines.
                            KitchenOrderDto order = new KitchenOrderDto
                            {
                                OrderId = sale.TicketNumber,
                                OrderNumber = sale.GetPrintableOrderNumber(_globalState.OrderNumberPrinting),
                                OrderState = sale.IsRefund == true ? OrderState.Deleted : sale.IsFinished == true ? OrderState.Finished : OrderState.InProgress,
                                SaleGuid = sale.Guid,
                                SaleData = JsonConvert.SerializeObject(sale),
                                TableName = sale.TabInfo2,
                                Remark = sale.Remark,
                                OrderLines = sale.SaleLines.Select(sl => new KitchenOrderLineDto
                                {
                                    ItemDescription = sl.ItemDescription,
                                    ItemGuid = sl.Guid,
                                    Qty = sl.Qty,
                                    FormDataPerUnit = sl.FormDataPerUnit,
                                    State = PosTicketOrderKitchenState.None
                                }).ToList()
                            };
                            // SendOrderToKitchenScreen returns -1 on any failure, so only a
                            // positive id counts as accepted; a refused order falls through to
                            // printing.
                            int kitchenScreenId = SendOrderToKitchenScreen(order, ks);
                            if (kitchenScreenId > 0)
                            {
                                sentToKitchenScreenIds.Add(kitchenScreenId);
                                sale.SaleLines.ForEach(sl =>
                                {
                                    _localOrderService.UpdateKitchenState(sl.Guid, PosTicketOrderKitchenState.Started);
                                });
                                // Skips printing for this device, so an order a screen has
                                // accepted is never printed as well.
                                continue;
                            }
                        }
                        else
                        {
                            _logService.Information<SaleStorageService>($"KitchenScreen with id {kitchenDeviceId} not found for companyId {_globalState.CompanyId} and locationId {_globalState.LocationId}", nameof(ProcessPosTicket_Internal));
                        }
                        // Reached both when no screen matched the id and when the screen refused
                        // the order.
                        List<PrintObjects.PrintLineBase> lines = new KitchenPrint().GetPrintLines(ReceiptInfo.ForKitchenPrint(ticket, _globalState.Location.Number, _globalState.PrintKitchenRemarkArea, _globalState.OrderNumberPrinting));
                        // raw may be null; the print loops then send the structured lines instead
                        // of the bytes.
                        byte[]? raw = _printServiceFactory.ConvertToBytes(lines);
                        _logService.Information<SaleStorageService>($"FormatKitchenOrderInfo - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                        bool isPrintedToKitchenPrinter = false;

                        var kitchenPrinter = kitchenPrinterDevices.FirstOrDefault(kpd => kpd.Id == kitchenDeviceId);
                        // The printer is looked up by the same device id, so a printer is used
                        // only if a line names it directly.
                        if (kitchenPrinter != null)
                        {
                            try
                            {
                                var (address, port) = IpFormatService.ParseIpPort(kitchenPrinter.IpAddress);
                                // An empty parsed address leaves isPrintedToKitchenPrinter false,
                                // so the default printer is used instead.
                                if (!string.IsNullOrEmpty(address))
                                {
                                    _kitchenPrinterService.RegisterPrinter(kitchenPrinter.Name, address, port);
                                    _logService.Information<SaleStorageService>($"kitchenPrinterService.RegisterPrinter - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                                    // KitchenReceiptCount sets the number of copies, e.g. 2 prints
                                    // the same bytes twice. A count of zero prints nothing but
                                    // still marks the order as printed.
                                    for (int p = 0; p < _globalState.KitchenReceiptCount; p++)
                                    {
                                        _kitchenPrinterService.Print(kitchenPrinter.Name, raw);
                                    }
                                    _logService.Information<SaleStorageService>($"kitchenPrinterService.Print - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                                    isPrintedToKitchenPrinter = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception while registering or printing leaves
                                // isPrintedToKitchenPrinter false, so the default printer takes
                                // over.
                                _logService.Information<KitchenScreenService>("Failed to print order on KitchenPrinter " + kitchenPrinter.Name + "; error " + ex.Message, "SendOrderToPrinter");
                            }
                        }
                        _logService.Information<SaleStorageService>($"printed: {isPrintedToKitchenPrinter} - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                        if (!isPrintedToKitchenPrinter)
                        {
                            // The default printer gets the same number of copies as a kitchen
                            // printer would.
                            for (int i = 0; i < _globalState.KitchenReceiptCount; i++)
                            {
                                if (raw == null)
                                {
                                    _printServiceFactory.GetPrinter().PrintLines(lines);
                                }
                                else
                                {
                                    _printServiceFactory.GetPrinter().Print(raw);
                                }
                            }
                            _logService.Information<SaleStorageService>($"_printServiceFactory.Print - {stopWatch.Elapsed.TotalSeconds} sec", nameof(ProcessPosTicket_Internal));
                        }
                    }
                }
                else if (saleLines.Any(sl => sl.SendToKitchenScreen))
                {
                    // This branch is used only when no delta line names a kitchen device. Lines
                    // flagged SendToKitchenScreen are printed on the default printer, with no
                    // screen ids returned and no kitchen states updated.
                    sale.SaleLines.Clear();
                    saleLines.Where(sl => sl.SendToKitchenScreen).ForEach(sl =>
                    {
                        sale.SaleLines.Add(sl);
                    });
                    PosTicket sth = SaleConverter.ConvertSaleToPosTicket(sale, _globalState.CompanyId);
                    sth.Objects.Add(new PosTicketDeviceInfo { DeviceNumber = _globalState.DeviceNumber });
                    List<PrintObjects.PrintLineBase> lines = new KitchenPrint().GetPrintLines(ReceiptInfo.ForKitchenPrint(sth, _globalState.Location.Number, _globalState.PrintKitchenRemarkArea, _globalState.OrderNumberPrinting));
                    byte[]? raw = _printServiceFactory.ConvertToBytes(lines);
                    for (int i = 0; i < _globalState.KitchenReceiptCount; i++)
                    {
                        if (raw == null)
                        {
                            _printServiceFactory.GetPrinter().PrintLines(lines);
                        }
                        else
                        {
                            _printServiceFactory.GetPrinter().Print(raw);
                        }
                    }
                }
                // The restoration point is taken after routing, when SaleLines hold only the last
                // routed group. An exception anywhere above skips this step.
                sale.RestorationPoint = sale.ToRestorationPoint();
            }
            catch (Exception exception)
            {
                // Errors are logged, and the ids collected before the failure are still returned.
                _logService.Exception<KitchenScreenService>(this, exception, false, nameof(ProcessPosTicket_Internal));
            }
            return sentToKitchenScreenIds;
        }
        /// <summary>
        /// Checks that the order has a SendToKitchenScreen line assigned to the old screen. It then
        /// rebuilds the sale from the stored OrderData, keeps only the requested lines and routes
        /// them again. Devices are chosen from each line's own KitchenDeviceIds.
        /// </summary>
        public bool MoveOrderToKitchenScreen(Guid saleGuid, List<Guid> saleLineGuids, int oldKitchenScreenId, int? kitchenScreenId = null)
        {
            try
            {
                var order = _localOrderService.GetByGuid(saleGuid);
                // The thrown exception is caught below, so an order not on the old screen makes
                // the method return false.
                if (!order.OrderLines.Where(ol => ol.SendToKitchenScreen).Any(ol => ol.KitchenDevices != null && ol.KitchenDevices.Any(d => d.Id == oldKitchenScreenId)))
                {
                    throw new ApplicationException($"Order with guid ({saleGuid}) is not assigned to any kitchenScreen!");
                }

                // SingleOrDefault yields null when the id is absent and throws if two devices
                // share it.
                var oldKitchenScreen = _deviceRepository.GetAll().SingleOrDefault(d => d.Id == oldKitchenScreenId);
                var sale = JsonConvert.DeserializeObject<Sale>(order.OrderData);
                var subSaleLines = sale.SaleLines.Where(sl => saleLineGuids.Contains(sl.Guid)).ToList();
                sale.SaleLines.Clear();
                subSaleLines.ForEach(sl =>
                {
                    sale.SaleLines.Add(sl);
                });
                var sentToKitchenScreenIds = ProcessPosTicket_Internal(sale);
                sentToKitchenScreenIds.ForEach(ksid =>
                {
                    // Every accepting screen id is written to all moved lines in turn, so with
                    // several ids the last one written remains.
                    _localOrderService.UpdateKitchenScreenId(saleLineGuids, ksid);
                });
                _logService.Information<KitchenScreenService>("Order (" + order.OrderNumber + ") moved to KitchenScreen with id " + String.Join(",", sentToKitchenScreenIds), nameof(MoveOrderToKitchenScreen));
                RemoveOrderFromKitchenScreen(saleGuid, saleLineGuids, oldKitchenScreen);
                // Returns true even when no screen accepted the lines, for instance when they were
                // printed instead.
                return true;
            }
            catch (Exception ex)
            {
                _logService.Exception<KitchenScreenService>(ex, false, nameof(MoveOrderToKitchenScreen), "Failed to move order to another KitchenScreen device!");
                return false;
            }
        }
        /// <summary>
        /// Marks the screen disabled locally and through the API, then resends its unfinished
        /// orders. Because GetKitchenScreens filters on IsEnabled, lines still carrying this id
        /// fall through to printing rather than going back to the same screen.
        /// </summary>
        public async Task<bool> DisableKitchenScreenWithResend(int id)
        {
            try
            {
                var kitchenScreen = _deviceRepository.GetAll(d => d.Id == id).SingleOrDefault();
                if (kitchenScreen == null)
                {
                    // An unknown id returns false before anything is disabled or resent.
                    _logService.Error<KitchenScreenService>($"Device with id {id} not found", "DisbaleKitchenScreen");
                    return false;
                }
                else
                {
                    kitchenScreen.IsEnabled = false;
                    _deviceRepository.Update(kitchenScreen);
                    await _bosApiService.DisableDevice(id);
                }
                var notFinishedOrders = _localOrderService.GetNotFinishedByKitchenScreen(kitchenScreen.Id);
                if (notFinishedOrders != null && notFinishedOrders.Any())
                {
                    notFinishedOrders.ForEach(o =>
                    {
                        // All lines of each unfinished order are moved; the result of each move is
                        // ignored, so one failed order does not stop the rest.
                        MoveOrderToKitchenScreen(o.Guid, o.OrderLines.Select(ol => ol.Guid).ToList(), kitchenScreen.Id);
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure in the repository update, the API call or the lookup of unfinished
                // orders ends the whole operation with false.
                _logService.Exception<KitchenScreenService>(ex, false, "DisbaleKitchenScreen", "Failed to move order to another KitchenScreen device!");
                return false;
            }
        }
        public void StopOrders(Guid guid)
        {
        }
        /// <summary>
        /// Posts the order as JSON to port 8088 on the screen's address with a 5 second timeout,
        /// blocking until the reply. Returns the screen's id only when the response body reads as
        /// true; otherwise it returns -1.
        /// </summary>
        public int SendOrderToKitchenScreen(KitchenOrderDto kitchenOrder, Device kitchenScreen)
        {
            try
            {
                var client = new HttpClient();
                client.BaseAddress = new Uri("http://" + kitchenScreen.IpAddress + ":8088");
                client.Timeout = TimeSpan.FromSeconds(5);
                _logService.Information<KitchenScreenService>(this, $"Sending posticket {kitchenOrder.SaleGuid} to {kitchenScreen.Id} {kitchenScreen.IpAddress}", nameof(SendOrderToKitchenScreen));
                var response = client.PostAsync("/api/service/post", new StringContent(JsonConvert.SerializeObject(kitchenOrder), Encoding.UTF8, "application/json")).ConfigureAwait(false).GetAwaiter().GetResult();
                bool isSuccess = false;
                // A non-success status code throws here, which the catch turns into -1 like a
                // timeout or connection error.
                response.EnsureSuccessStatusCode();
                if (response.Content != null)
                {
                    // The body must deserialize to a boolean; an empty content object leaves
                    // isSuccess false.
                    isSuccess = response.Content.ReadAsAsync<bool>().GetAwaiter().GetResult();
                }

                if (!isSuccess)
                {
                    _logService.Warning<PosTicketStorageService>("Failed to send ticket to kitchen screen!", nameof(SendOrderToKitchenScreen));
                    return -1;
                }
                return kitchenScreen.Id;
            }
            catch (Exception ex)
            {
                _logService.Exception<KitchenScreenService>(ex, false, nameof(SendOrderToKitchenScreen), $"Failed to send order to kitchenscreen; Id:{kitchenScreen.Id}; Name:{kitchenScreen.Name}; IP:{kitchenScreen.IpAddress}");
                return -1;
            }
        }
        private int RemoveOrderFromKitchenScreen(Guid saleGuid, List<Guid> saleLineGuids, Device kitchenScreen)
        {
            try
            {
                var client = new HttpClient();
                return kitchenScreen.Id;
            }
            catch (Exception ex)
            {
                _logService.Exception<PosTicketStorageService>(ex, false, nameof(RemoveOrderFromKitchenScreen), "");
                return -1;
            }
        }
        public List<Device> GetKitchenScreens()
        {
            // Screens are limited to the current location, a non-blank IP address and enabled
            // devices; the routing relies on this list to decide between sending to a screen and
            // printing.
            var kitchenScreens = _deviceRepository.GetAll(d => d.IsKitchenScreen && d.LocationId == _globalState.LocationId && !string.IsNullOrWhiteSpace(d.IpAddress) && d.IsEnabled).ToList();
            return kitchenScreens;
        }
    }
}
