/*
 * Moves stored POS ticket records through named processing steps. Each step has a state row, keyed
 * by the step name, whose LastPosTicketRecordId marks how far that step has got. Process runs the
 * kitchen-screen step and then the upload step, each through TryExecuteAsync. TryExecuteAsync
 * deserializes the records after the stored id, runs the step on each and advances the marker one
 * record at a time. HandleBackwardsCompatibility seeds those markers from older per-record flags,
 * and the query methods compare the markers with the repository's ids to report what is still
 * pending.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    public class PosTicketProcessService : IPosTicketProcessService
    {
        private readonly IPosTicketRecordRepository _posTicketRepository;
        private readonly IPosTicketProcessorStateRepository _posTicketProcessorStateRepository;
        private readonly ILogService _logService;
        private readonly IGlobalState _globalState;
        private readonly IKitchenScreenService _kitchenScreenService;
        private readonly PosTicketUploader _posTicketUploader;

        public PosTicketProcessService(IPosTicketRecordRepository posTicketRepository, IPosTicketProcessorStateRepository posTicketProcessorStateRepository, ILogService logService,
            IGlobalState globalState, IKitchenScreenService kitchenScreenService, PosTicketUploader posTicketUploader)
        {
            _posTicketRepository = posTicketRepository;
            _posTicketProcessorStateRepository = posTicketProcessorStateRepository;
            _logService = logService;
            _globalState = globalState;
            _kitchenScreenService = kitchenScreenService;
            _posTicketUploader = posTicketUploader;
        }

        public async Task Process()
        {
            // IsProcessing stays true for the whole run, and the finally block clears it even when
            // a step throws.
            _globalState.IsProcessing = true;
            try
            {
                // The kitchen screen runs before upload. Each step reads and advances only its own
                // state row, so a failure in one does not move the other's marker.
                await TryExecute("KitchenScreen", _kitchenScreenService.ProcessPosTicket);
                await TryExecuteAsync("Upload", _posTicketUploader.UploadPosTicket);
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
            }
            finally
            {
                _globalState.IsProcessing = false;
            }
        }

        public void HandleBackwardsCompatibility()
        {
            // A step's marker is seeded only when it is missing or still 0 (see below).
            // "Cashcount" is seeded from IsProcessed; the other two are seeded from IsUploaded.
            HandleBackwardsCompatibility("Cashcount", p => p.IsProcessed);
            HandleBackwardsCompatibility("Upload", p => p.IsUploaded);
            HandleBackwardsCompatibility("KitchenScreen", p => p.IsUploaded);
        }

        /// <summary>
        /// Sets a step's marker to the id of the last record matching predicate, so records handled
        /// before markers existed are not run again. Example: with no "Upload" row and a last
        /// uploaded record of id 40, this creates a row with LastPosTicketRecordId 40.
        /// </summary>
        protected void HandleBackwardsCompatibility(string actionName, Func<PosTicketRecord, bool> predicate)
        {
            var state = _posTicketProcessorStateRepository.Get(actionName);
            // A non-zero marker means the step already tracks its progress, so the row is left
            // alone.
            if (state != null && state.LastPosTicketRecordId != 0)
            {
                return;
            }

            var posTicket = _posTicketRepository.GetLast(predicate);
            // With no matching record there is nothing to skip, and no row is created.
            if (posTicket == null)
            {
                return;
            }

            if (state == null)
            {
                state = CreatePosTicketProcessorState(actionName);
            }

            state.LastPosTicketRecordId = posTicket.PosTicketRecordId;
            _posTicketProcessorStateRepository.Update(state);
            _logService.Information(this, $"{actionName} state set to {posTicket.PosTicketRecordId}");
        }

        /// <summary>
        /// Never returns null: a missing row is created and stored with marker 0, so calling this,
        /// and the queries that use it, also writes to the repository.
        /// </summary>
        protected PosTicketProcessorState GetOrCreatePosTicketProcessorState(string actionName)
        {
            var state = _posTicketProcessorStateRepository.Get(actionName);
            if (state == null)
            {
                state = CreatePosTicketProcessorState(actionName);
            }
            return state;
        }

        protected PosTicketProcessorState CreatePosTicketProcessorState(string actionName)
        {
            var state = new PosTicketProcessorState()
            {
                ProcessorName = actionName,
                LastPosTicketRecordId = 0
            };
            _posTicketProcessorStateRepository.Add(state);
            return state;
        }

        /// <summary>
        /// Adapts a synchronous step to the async loop and logs the step name once per ticket
        /// before running it.
        /// </summary>
        protected async Task TryExecute(string actionName, Action<PosTicket> processingAction)
        {
            await TryExecuteAsync(actionName, async posTicket =>
            {
                _logService.Information<PosTicketProcessService>("Process:" + actionName);
                processingAction(posTicket);
                await Task.CompletedTask;
            });
        }

        /// <summary>
        /// Runs a step over the records GetAllFromId returns for the stored marker, in the order
        /// returned. Example: marker 5 and records 6, 7 and 8, where 7 throws. Record 6 is saved as
        /// the marker and the loop stops. The next run asks from 6, so record 7 comes up again.
        /// </summary>
        protected async Task TryExecuteAsync(string actionName, Func<PosTicket, Task> processingAction)
        {
            try
            {
                var state = GetOrCreatePosTicketProcessorState(actionName);
                var records = _posTicketRepository.GetAllFromId(state.LastPosTicketRecordId);
                foreach (var ticketRecord in records)
                {
                    PosTicket posTicket = null;
                    try
                    {
                        posTicket = ticketRecord.SerializedPosTicket.Deserialize<PosTicket>();
                    }
                    catch (Exception ex)
                    {
                        _logService.Exception(this, ex, message: $"Action '{actionName}' failed on deserializing PosTicket {ticketRecord.Guid}");
                        // A ticket that cannot be deserialized halts the step here without moving
                        // the marker, so later records wait behind it.
                        return;
                    }

                    try
                    {
                        var sw = Stopwatch.StartNew();
                        await processingAction(posTicket);
                        sw.Stop();
                        _logService.Information(this, $"Action '{actionName}' ran on PosTicket {ticketRecord.Guid} in {sw.Elapsed}");
                    }
                    catch (Exception ex)
                    {
                        _logService.Exception(this, ex, true, message: $"Action '{actionName}' failed on PosTicket {ticketRecord.Guid}");
                        // A failing step is handled the same way: returning before the marker
                        // update leaves this record to be retried.
                        return;
                    }

                    // The marker is saved after each record, so progress made before a later
                    // failure is kept.
                    state.LastPosTicketRecordId = ticketRecord.PosTicketRecordId;
                    _posTicketProcessorStateRepository.Update(state);
                }
            }
            catch (Exception ex)
            {
                // Errors reading the state or the records are logged and swallowed, so Process
                // goes on to the next step.
                _logService.Exception(this, ex, message: "Action '" + actionName + "' failed on getter");
            }
        }

        public bool AnyNotUploaded()
        {
            return AnyNotProcessed("Upload");
        }

        public bool AnyNotCounted()
        {
            return AnyNotProcessed("Cashcount");
        }

        /// <summary>
        /// A step is pending when the highest stored id is above its marker; for example, highest
        /// 12 and marker 10 give true.
        /// </summary>
        protected bool AnyNotProcessed(string processorName)
        {
            var state = GetOrCreatePosTicketProcessorState(processorName);
            return _posTicketRepository.GetHighestId() > state.LastPosTicketRecordId;
        }

        public int GetNotUploadedCount()
        {
            var state = GetOrCreatePosTicketProcessorState("Upload");
            // The count is the number of records GetAllFromId returns for the upload marker.
            return _posTicketRepository.GetAllFromId(state.LastPosTicketRecordId).Count;
        }

        /// <summary>
        /// Returns true when no record has this guid. Otherwise it returns true only if an "Upload"
        /// row exists and the record's id is at or below its marker. This method reads without
        /// creating a row.
        /// </summary>
        public bool IsPosTicketUploaded(Guid guid)
        {
            var posTicketRecord = _posTicketRepository.GetByGuid(guid);
            if (posTicketRecord == null)
            {
                return true;
            }

            var state = _posTicketProcessorStateRepository.Get("Upload");
            return state != null && posTicketRecord.PosTicketRecordId <= state.LastPosTicketRecordId;
        }
    }
}
