/*
 * Initializes the fiscal service once device registration has produced a result. url, apiKey and
 * apiSecret are read from the registration result's FiscalizationConfiguration JSON, not from
 * global state. They go to InitAsync together with the device guid and id from global state, and
 * the boolean outcome becomes success or failure.
 */
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms.ActionHandlers;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.ActionHandlers
{
    public class FiskalyRegistrationActionHandler : IActionHandler
    {
        private readonly IFiskalyService _fiskalyService;
        private readonly IGlobalState _globalState;

        public FiskalyRegistrationActionHandler(IGlobalState globalState, IFiskalyService fiskalyService)
        {
            _fiskalyService = fiskalyService;
            _globalState = globalState;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.FiscalInitialization;

        public ActionHandlerPriority Priority => ActionHandlerPriority.VeryHigh;

        public async Task<ActionHandleResult> Handle(object data)
        {
            // A direct cast: data of another type throws InvalidCastException. Null data passes
            // the cast but then fails when a property is read.
            var registrationResult = (IRegisterDeviceResult) data;

            var anonimousJSON =  new
            {  
                url = "",
                apiKey = "",
                apiSecret = ""
            };

            var fiskalConfig =
                JsonConvert.DeserializeAnonymousType(registrationResult.FiscalizationConfiguration ?? "", anonimousJSON);

            var result = await _fiskalyService.InitAsync(_globalState.DeviceGuid, _globalState.DeviceId.ToString(),
                fiskalConfig?.url, fiskalConfig?.apiKey, fiskalConfig?.apiSecret);
            if (result)
            {
                return ActionHandleResult.Success();
            }

            return ActionHandleResult.Failed("Failed to initialize Fiskaly TSS and Client");
        }

        /// <summary>
        /// Undo leaves the service initialized.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }
    }
}
