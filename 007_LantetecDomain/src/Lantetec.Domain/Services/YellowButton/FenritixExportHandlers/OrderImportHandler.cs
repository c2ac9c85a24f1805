/*
 * Reads order records from the export feed and keeps only those belonging to this location, and
 * only when running as a proxy. GetItems overrides the base parsing: it filters exports to the
 * Order record type and deserializes each payload as BOSOrder to read its LocationId. It then
 * returns the matching orders as Order objects. Existence is checked by OrderNumber, while deletes
 * look orders up by id.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Lantetec.Domain.Extensions;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Services.SaleServices;
    using Lantetec.Domain.Sync;

    public class OrderImportHandler : BaseImportHandler<Order>, IOrderImportHandler
    {
        /// <summary>
        /// Same global state passed to the base; GetItems reads IsProxy and LocationId from it.
        /// </summary>
        private readonly IGlobalState _globalState;
        private readonly IItemRepository _itemRepository;
        private readonly ParkingService _parkingService;
        private readonly IRepository<User> _userRepository;

        public OrderImportHandler(
            IGlobalState globalState,
            ILogService logService,
            IRepository<Order> repository,
            IRepository<FailedImportRecord> failedImportRepository,
            IItemRepository itemRepository,
            ParkingService parkingService,
            IRepository<User> userRepository
        ) : base(globalState, logService, repository, failedImportRepository)
        {
            _globalState = globalState;
            _itemRepository = itemRepository;
            _parkingService = parkingService;
            _userRepository = userRepository;
        }

        protected override int BulkDelete(List<long> ids)
        {
            int count = 0;
            // Counts one per id, even when Find returns no order.
            foreach (long id in ids)
            {
                var itemSubItemSubGroupToDelete = _repository.Find(id);
                _repository.Delete(itemSubItemSubGroupToDelete);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Checks whether item already exists in db
        /// </summary>
        /// <param name="order">Order</param>
        /// <returns>True if exists, else false</returns>
        protected override bool Exist(Order order)
        {
            // Matches on OrderNumber rather than on the database id.
            return _repository.Any(o => o.OrderNumber == order.OrderNumber);
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Order;
        }

        /// <summary>
        /// Returns 1 for each call, whether or not an order was found.
        /// </summary>
        protected override int SingleDelete(long id)
        {
            var itemToDelete = _repository.Find(id);
            _repository.Delete(itemToDelete);
            return 1;
        }

        protected override List<Order> GetItems(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            List<Order> orders = new List<Order>();

            // no need to process order export from other location, since only for Receipt printing 
            if (!_globalState.IsProxy)
            {
                return orders;
            }
            // Only exports of the Order record type are parsed; other types in the batch are
            // skipped here.
            var filteredFenritixExports = fenritixExports.FilterByType(GetFenritixExportRecordType());
            foreach (var fenritixExport in filteredFenritixExports)
            {
                // Deserialized as BOSOrder so the LocationId carried in the payload can be
                // compared with this location.
                var order = JsonConvert.DeserializeObject<BOSOrder>(fenritixExport.BosRecordData);

                var user = _userRepository.GetAll().Where(u => u.Id == order.CreatedBy).FirstOrDefault();

                // For example, with LocationId 4 configured, an order from location 4 is kept and
                // one from location 7 is dropped.
                if (order.LocationId == _globalState.LocationId)
                {
                    orders.Add(order); // we don't need to update means its nothing to originate to proxy
                }
            }

            return orders;
        }
    }

    /// <summary>
    /// Order plus the LocationId carried in the export JSON; instances go into the result list as
    /// plain Order.
    /// </summary>
    class BOSOrder : Order
    {
        public int LocationId { get; set; }
    }

}
