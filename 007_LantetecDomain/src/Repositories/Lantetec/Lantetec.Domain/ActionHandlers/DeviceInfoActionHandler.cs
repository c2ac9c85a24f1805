/*
 * Runs when a POS ticket is completed offline and stamps the ticket once with the device id, name
 * and number from global state, plus the app version.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ActionHandlers
{
    public class DeviceInfoActionHandler : IActionHandler
    {
        private readonly IGlobalState _globalState;
        private readonly IAppInfo _appInfo;

        public DeviceInfoActionHandler(IGlobalState globalState, IAppInfo appInfo)
        {
            _globalState = globalState;
            _appInfo = appInfo;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.OfflineCompletPosTicket;
        public ActionHandlerPriority Priority => ActionHandlerPriority.Normal;

        public Task<ActionHandleResult> Handle(object data)
        {
            var posTicket = data as PosTicket;
            // Version and build are joined with a hyphen, e.g. version 2.1 and build 45 give
            // "2.1-45".
            var version = $"{_appInfo.GetVersion()}-{_appInfo.GetBuild()}";

            // If the ticket already holds device info it is skipped, so running again keeps the
            // first stamp.
            if (!posTicket.ContainsType<PosTicketDeviceInfo>())
            {
                posTicket.Objects.Add(new PosTicketDeviceInfo
                {
                    DeviceId = _globalState.DeviceId,
                    DeviceName = _globalState.DeviceName,
                    DeviceNumber = _globalState.DeviceNumber,
                    Version = version
                });
            }

            return ActionHandleResult.Success().ToTask();
        }

        #region IActionHandler Members

        /// <summary>
        /// Undo removes nothing; the device info stays on the ticket.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }

        #endregion
    }
}
