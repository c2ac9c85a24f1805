/*
 * Lets a receipt be reprinted only if it has never been reprinted. The handler takes a receipt
 * Guid and asks the ticket record repository how many reprints it has. It succeeds when that count
 * is zero and fails otherwise, and its Undo does nothing.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms.ActionHandlers;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.ActionHandlers
{
    public class LimitReprintTo1ActionHandler : IActionHandler
    {
        private readonly IPosTicketRecordRepository _posTicketRecordRepository;

        public LimitReprintTo1ActionHandler(IPosTicketRecordRepository posTicketRecordRepository)
        {
            _posTicketRecordRepository = posTicketRecordRepository;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.ExportSaleToEKasaAgainActionHandler;

        public ActionHandlerPriority Priority => ActionHandlerPriority.High;

        public Task<ActionHandleResult> Handle(object data)
        {
            Guid guid;

            try
            {
                // Unboxing throws for a null or for any type other than a boxed Guid, and the
                // catch turns either case into a failed result.
                guid = (Guid)data;
            }
            catch (Exception)
            {
                return ActionHandleResult.Failed("Parameter data is not a Guid").ToTask();
            }

            // Only a count of exactly zero passes, so a count of 1, or any other non-zero value,
            // is refused.
            if (_posTicketRecordRepository.GetReprintCount(guid) == 0)
            {
                return ActionHandleResult.Success().ToTask();
            }

            return ActionHandleResult.Failed("Receipt already reprinted!").ToTask();
        }

        public Task<ActionHandleResult> Undo(object data) => ActionHandleResult.Success().ToTask();
    }
}
