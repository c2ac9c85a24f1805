/*
 * Serves parked orders from local repositories and returns results as completed tasks, with no
 * remote call. The overview lists every parked order mapped to a DTO and always reports success.
 * Reserve loads the stored POS ticket by guid, deserializes it, takes its first sale entry and
 * returns that sale serialized, together with a status.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Lantetec.Domain.Data;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Parking
{
    public class LocalParkingProvider : IParkingProvider
    {
        private readonly IPosTicketRecordRepository _posTicketRepository;
        private readonly IParkedOrderRepository _parkedOrderRepository;

        public LocalParkingProvider(
            IPosTicketRecordRepository posTicketRepository,
            IParkedOrderRepository parkedOrderRepository)
        {
            _posTicketRepository = posTicketRepository;
            _parkedOrderRepository = parkedOrderRepository;
        }

        /// <summary>
        /// locationId plays no part in the result: the repository's full GetAll list is mapped.
        /// </summary>
        public Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId)
        {
            return ((IGetSalesOverviewsResult)new Lantetec.Domain.Models.Sync.GetOrderOverviewsResult()
            {
                Success = true,
                OrdersOverviews = _parkedOrderRepository.GetAll()
                    .Select(MapParkedOrder)
                    .ToList()
            }).ToTask();
        }

        public Task<OrderReservationResult> Reserve(System.Guid guid)
        {
            var posTicketRecord = _posTicketRepository.GetByGuid(guid);

            // Each step is null-conditional, so a missing record, missing serialized data or a
            // ticket without a sale entry all leave saleModel null.
            var saleModel = posTicketRecord?
                .SerializedPosTicket
                ?.Deserialize<Alvono.Base.PosTicket.Base.PosTicket>()
                ?.GetFirstOfType<Alvono.Base.Base.PosTicket.PosTicketSale>()?
                .Sale;

            // The status is Success only when a sale was found and it is not Stopped. A missing or
            // stopped sale yields Reserved.
            return new OrderReservationResult()
            {
                Sale = saleModel.Serialize(),
                ReservationStatus = saleModel != null && !saleModel.Stopped
                    ? Alvono.Base.Common.Enums.PosTicketReservationEnum.Success
                    : Alvono.Base.Common.Enums.PosTicketReservationEnum.Reserved
            }.ToTask();
        }

        /// <summary>
        /// Copies the parked order's fields one-to-one, with the order's Guid becoming SaleGuid.
        /// </summary>
        private ParkedOrderDto MapParkedOrder(ParkedOrder parkedOrder)
        {
            return new ParkedOrderDto()
            {
                SaleGuid = parkedOrder.Guid,
                Amount = parkedOrder.Amount,
                Created = parkedOrder.Created,
                FirstItemName = parkedOrder.FirstItemName,
                Remark = parkedOrder.Remark,
                RoomId = parkedOrder.RoomId,
                RoomName = parkedOrder.RoomName,
                TableId = parkedOrder.TableId,
                TableName = parkedOrder.TableName
            };
        }
    }
}
