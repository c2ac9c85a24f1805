/*
 * Opens the cash drawer, optionally logging a cash-drawer POS ticket first. OpenDrawer prefers the
 * cash drawer service when the global state enables it and returns its result at once. If that
 * path is disabled or throws, it falls back to a USB drawer device, which is looked up by name and
 * opened lazily, then cached in _drawerDevice for later calls.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Notifications;
using Lantetec.Domain.Enums;

namespace Lantetec.Domain.Services.SaleServices
{
    public class DrawerService
    {
        private readonly IGlobalState _globalState;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly ILogService _logService;
        private readonly ILocalizer _localizer;
        private readonly IUsbService _usbService;
        private readonly ICashDrawerService _cashDrawerService;
        private readonly IAppMessageService _messageService;
        private readonly IUsbDrawerService _drawerService;
        /// <summary>
        /// Cached USB device; stays null until InitDrawer finds and opens it, and is reset to null
        /// when opening fails.
        /// </summary>
        private IUsbDevice _drawerDevice;
        public DrawerService(
            IGlobalState globalState,
            IPosTicketStorage posTicketStorage,
            ILogService logService,
            ILocalizer localizer,
            IUsbDrawerService drawerService,
            IUsbService usbService, 
            ICashDrawerService cashDrawerService,
            IAppMessageService messageService)
        {
            _globalState = globalState;
            _posTicketStorage = posTicketStorage;
            _logService = logService;
            _localizer = localizer;
            _drawerService = drawerService;
            _usbService = usbService;
            _cashDrawerService = cashDrawerService;
            _messageService = messageService;
        }
        public virtual async Task<bool> OpenDrawer(bool track)
        {
            if (track)
            {
                // The ticket is stored before the open attempt, so it is recorded even when the
                // drawer fails to open.
                var ticket = PosTicketBuilder.CreatePosTicket(_globalState, TicketTypeEnum.CashDrawer, _globalState.LoggedUser.Id, _globalState.LoggedUser.Name, _globalState.LoggedUser.Number);
                await _posTicketStorage.StorePosTicket(ticket);
            }
            try
            {
                if (_globalState.IsCashDrawerEnabled)
                {
                    var result = await _cashDrawerService.OpenDrawer();
                    // The notification is published with whatever the service returned, and the
                    // USB fallback is not tried after this return.
                    _messageService.Publish(AppEvent.Notification, new CashDrawerNotification(result) { Message = _localizer.Translate("CashDrawerNotOpened") });
                    return result;
                }
            }
            catch (Exception e)
            {
                // An exception from the service path is logged and execution falls through to the
                // USB device.
                _logService.Exception<DrawerService>(this, e);
            }
            try
            {
                // Initialisation is retried on each call until a device is cached, because a
                // failed or missing device leaves the field null.
                if (_drawerDevice == null)
                {
                    InitDrawer();
                }
                if (_drawerDevice != null)
                {
                    await _drawerService.Open(_drawerDevice);
                    // Returns true once Open completes without throwing; any exception is logged
                    // and the method returns false.
                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Exception<DrawerService>(this, e);
            }
            return false;
        }

        private void InitDrawer()
        {
            try
            {
                // With no configured device name the field stays null and OpenDrawer returns
                // false.
                if (!string.IsNullOrEmpty(_globalState.DrawerDeviceName))
                {
                    _drawerDevice = _usbService.GetUsbDevice(_globalState.DrawerDeviceName);
                    _drawerDevice?.Open(9600, 8);
                }
            }
            catch (Exception e)
            {
                _logService.Exception<DrawerService>(this, e);
                _drawerDevice = null;
            }
        }
    }
}
