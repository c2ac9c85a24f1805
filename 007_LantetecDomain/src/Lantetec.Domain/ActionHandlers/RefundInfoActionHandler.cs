/*
 * Flags the original receipt as refunded when a finished article-void ticket refers to it. Handle
 * reads the first refund info on the ticket and uses its Guid to load the stored ticket record. It
 * then sets IsRefunded and saves the record through the repository. The handler always returns
 * success, including when nothing matches.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using System;
using System.Threading.Tasks;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.ActionHandlers
{
    public class RefundInfoActionHandler : IActionHandler
    {
        private readonly IPosTicketRecordRepository _posTicketRecordRepository;
        private readonly ILogService _logService;

        public RefundInfoActionHandler(IPosTicketRecordRepository posTicketRecordRepository, ILogService logService)
        {
            _posTicketRecordRepository = posTicketRecordRepository;
            _logService = logService;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.ArticleVoid;

        public ActionHandlerPriority Priority => ActionHandlerPriority.Highest;

        public Task<ActionHandleResult> Handle(object data)
        {
            var posTicketBase = data as Alvono.Base.PosTicket.Base.PosTicket;

            // Tickets that are not ArticleVoid, or are not yet finished, pass through untouched.
            if (posTicketBase.TicketTypeEnum != TicketTypeEnum.ArticleVoid || !posTicketBase.IsFinished)
            {
                return ActionHandleResult.Success().ToTask();
            }

            var refundInfo = posTicketBase.GetFirstOfType<PosTicketRefundInfo>();
            
            // A void ticket without refund info has no original receipt to mark, so it simply
            // succeeds.
            if (refundInfo != null)
            { 
                MarkPosTicketAsRefunded(refundInfo.Guid);
            }

            return ActionHandleResult.Success().ToTask();
        }

        /// <summary>
        /// The record is found by Guid and written back through Update. A missing record is logged
        /// at information level instead of failing the action.
        /// </summary>
        protected void MarkPosTicketAsRefunded(Guid guid)
        {
            var posTicketRecord = _posTicketRecordRepository.GetByGuid(guid);

            if (posTicketRecord != null)
            {
                posTicketRecord.IsRefunded = true;
                _posTicketRecordRepository.Update(posTicketRecord);
            }
            else
                _logService.Information<RefundInfoActionHandler>($"Posticket for guid {guid} not found!");
        }

        /// <summary>
        /// Undo does not clear IsRefunded.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data) => ActionHandleResult.Success().ToTask();
    }
}
