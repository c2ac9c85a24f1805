/*
 * Sets up Srv4Pos server-call fiscalization when a device registration arrives. The handler reads
 * the registration's FiscalizationConfiguration JSON into url, apiKey, cashRegisterId and
 * fiscalAddress, then passes these to Srv4PosFiscalService.Init. Only when Init succeeds does it
 * add the fiscalization handler and the one-reprint limit handler to the action handler manager,
 * so those handlers can run on later actions. Registrations with any other fiscalization type
 * succeed without setting anything up.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms.ActionHandlers;
using Newtonsoft.Json;
using System;
using Lantetec.Domain.Services;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.ActionHandlers
{
    public class Srv4PosRegisterActionHandler : IActionHandler
    {
        private readonly IActionHandlerManager _actionHandlerManager;
        private readonly Srv4PosFiscalizationActionHandler _srv4PosFiscalizationActionHandler;
        private readonly LimitReprintTo1ActionHandler _limitReprintTo1ActionHandler;
        private readonly Srv4PosFiscalService _srv4PosFiscalService;

        public Srv4PosRegisterActionHandler
            (IActionHandlerManager actionHandlerManager,
            Srv4PosFiscalizationActionHandler srv4PosFiscalizationActionHandler,
            LimitReprintTo1ActionHandler limitReprintTo1ActionHandler,
            Srv4PosFiscalService srv4PosFiscalService)
        {
            _actionHandlerManager = actionHandlerManager;
            _srv4PosFiscalizationActionHandler = srv4PosFiscalizationActionHandler;
            _limitReprintTo1ActionHandler = limitReprintTo1ActionHandler;
            _srv4PosFiscalService = srv4PosFiscalService;
        }

        public Alvono.Base.Base.Enums.ActionHandlerEnum Action => Alvono.Base.Base.Enums.ActionHandlerEnum.FiscalInitialization;

        public Alvono.Base.Base.Enums.ActionHandlerPriority Priority => Alvono.Base.Base.Enums.ActionHandlerPriority.High;

        public System.Threading.Tasks.Task<ActionHandleResult> Handle(object data)
        {
            // The data is expected to be an IRegisterDeviceResult. Only the ServerCall
            // fiscalization type triggers setup below.
            IRegisterDeviceResult deviceRegistration = data as IRegisterDeviceResult;

            if (deviceRegistration.FiscalizationType == FiscalizationType.ServerCall)
            {
                // This anonymous object serves as the type template for DeserializeAnonymousType,
                // and its values remain in place if parsing fails.
                var fiscalProps = new
                {
                    url = "",
                    apiKey = "",
                    cashRegisterId = "",
                    fiscalAddress = ""
                };

                // A parse exception is swallowed, so malformed configuration is never reported
                // here. Any problem instead surfaces only through the result of Init.
                try
                {
                    fiscalProps =
                    JsonConvert.DeserializeAnonymousType(deviceRegistration.FiscalizationConfiguration,
                    fiscalProps);
                }
                catch (Exception)
                {
                }

                // Init runs before registration, because the fiscalization handler reads
                // CashRegisterId and FiscalAddress from the service.
                if (_srv4PosFiscalService.Init(fiscalProps.url, fiscalProps.apiKey, fiscalProps.cashRegisterId, fiscalProps.fiscalAddress))
                {
                    _actionHandlerManager.Register(_srv4PosFiscalizationActionHandler);
                    _actionHandlerManager.Register(_limitReprintTo1ActionHandler);
                }
                else
                {
                    // On a failed Init neither handler is registered, so no fiscalization or
                    // reprint limit applies afterwards.
                    return ActionHandleResult.Failed("Failed to initialize Srv4PosFiscalService!").ToTask();
                }
            }

            return ActionHandleResult.Success().ToTask();
        }

        /// <summary>
        /// Undo does not unregister the handlers added by Handle.
        /// </summary>
        public System.Threading.Tasks.Task<ActionHandleResult> Undo(object data) => ActionHandleResult.Success().ToTask();
    }
}
