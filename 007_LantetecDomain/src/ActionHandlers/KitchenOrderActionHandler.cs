/*
 * Runs when a POS ticket is completed offline. For sale tickets that hold at least one unreturned
 * item sale marked for the kitchen screen, and only on devices with a proxy device id of 1 or
 * more, it fetches an order number from the local server. The number is written to the ticket's
 * PosTicketKitchenOrder, which is created and added if it is missing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.ActionHandlers;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ActionHandlers
{
    public class KitchenOrderActionHandler : IActionHandler
    {
        private readonly ILocalServerApiService _localServerApiService;
        private readonly IGlobalState _globalState;

        public KitchenOrderActionHandler(ILocalServerApiService localServerApiService, IGlobalState globalState)
        {
            _localServerApiService = localServerApiService;
            _globalState = globalState;
        }

        public ActionHandlerEnum Action => ActionHandlerEnum.OfflineCompletPosTicket;
        public ActionHandlerPriority Priority => ActionHandlerPriority.Normal;

        public async Task<ActionHandleResult> Handle(object data)
        {
            try
            {
                if (_globalState.ProxyDeviceId == null || _globalState.ProxyDeviceId < 1)
                {
                    return ActionHandleResult.Success();
                }

                var posTicket = data as PosTicket;

                if (posTicket.TicketTypeEnum != TicketTypeEnum.Sale)
                {
                    return ActionHandleResult.Success();
                }

                if (!posTicket.GetObjectsOfType<PosTicketItemSale>().Where(s => s.SendToKitchenScreen && !s.Returned).ToList().Any())
                {
                    return ActionHandleResult.Success();
                }

                // Any exception from this awaited call, or from SingleOrDefault finding more than
                // one kitchen order, is caught below and returned as a failed result carrying the
                // message.
                var orderNumber = await _localServerApiService.GetOrderNumber(posTicket.Guid);

                var posTicketKitchenOrder = posTicket.GetObjectsOfType<PosTicketKitchenOrder>().SingleOrDefault() ?? new PosTicketKitchenOrder();

                posTicketKitchenOrder.OrderNumber = orderNumber;

                // This check keeps an existing kitchen order from being added a second time.
                if (!posTicket.Objects.Contains(posTicketKitchenOrder))
                {
                    posTicket.Objects.Add(posTicketKitchenOrder);
                }

                return ActionHandleResult.Success();

            }
            catch (Exception e)
            {
                return ActionHandleResult.Failed(e.Message);
            }
        }

        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }
    }
}
