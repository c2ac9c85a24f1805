/*
 * Sends one POS ticket to its upload target and turns any unsuccessful outcome into an exception.
 * The target is chosen on each call from the global state. The throw is what makes the upload step
 * in the processing loop stop and keep the ticket for a later retry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Services
{
    public class PosTicketUploader
    {
        private readonly IGlobalState _globalState;
        private readonly ILocalServerApiService _localServerApiService;
        private readonly ISyncWebApi _syncWebApi;
        private readonly ILogService _logService;

        public PosTicketUploader(IGlobalState globalState, ILocalServerApiService localServerApiService, ISyncWebApi syncWebApi, ILogService logService)
        {
            _globalState = globalState;
            _localServerApiService = localServerApiService;
            _syncWebApi = syncWebApi;
            _logService = logService;
        }

        /// <summary>
        /// Without a ProxyDeviceId the ticket is wrapped in an ExportRequest and exported to the
        /// sync web API; with one it goes to the local server's Store.
        /// </summary>
        private Func<PosTicket, Task<IExportResult>> ResolveUploader()
        {
            if (!_globalState.ProxyDeviceId.HasValue)
            {
                return pt => _syncWebApi.Export(new ExportRequest { PosTicket = pt });    
            }
            return _localServerApiService.Store;
        }

        public async Task UploadPosTicket(PosTicket posTicket)
        {
            // The target is resolved on every call, so a change to ProxyDeviceId applies from the
            // next ticket on.
            var result = await ResolveUploader().Invoke(posTicket);
            if (result == null)
            {
                throw new InvalidOperationException("Empty result from webapi");
            }
            if (!result.Success)
            {
                throw new InvalidOperationException("PosTicket not stored, msg: " + result.ErrorMessage);
            }
            _logService.Information(this, $"PosTicket uploaded", context: posTicket.LogContext);
        }
    }
}
