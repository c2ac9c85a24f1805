/*
 * Keeps kitchen orders in step between the server and the local SQLite store. Start runs a
 * five-second poll that fetches orders, hands them to OrdersLoaded listeners, prunes old finished
 * orders and pushes marked local changes back; Stop ends the poll at its next tick. Every other
 * method stores an order as a JSON copy of its DTO keyed by SaleGuid, each opening and disposing
 * its own context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KitchenScreen.Database;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using QuabeZo.Shared.Models.Orders;

namespace KitchenScreen.Services
{
    public class SyncService
    {
        private readonly IKitchenApiService _kitchenApiService;

        public SyncService(IKitchenApiService kitchenApiService)
        {
            _kitchenApiService = kitchenApiService;
        }

        public bool IsStarted { get; private set; }

        public event EventHandler<IEnumerable<KitchenOrderDto>> OrdersLoaded;
        
        public void Start()
        {
            IsStarted = true;
            // The callback does not wait for the fetch: it starts the request and returns
            // IsStarted at once, and Xamarin.Forms repeats the timer only while that is true.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                // Awaiting t rethrows a failed fetch, so neither the event nor the local cleanup
                // runs for that tick; a Stop before the response arrives discards it.
                _kitchenApiService.GetKitchenOrders().ContinueWith(async t => {
                    if (!IsStarted)
                        return;
                    var orders = await t;
                    OrdersLoaded?.Invoke(this, orders);
                    
                    using var db = new KitchenScreenDbContext();
                    var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
                    foreach (var order in posticketRepository.GetAll().ToList())
                    {
                        // A finished order is dropped once its creation time, in local time, is
                        // more than an hour old. Example: created 10:00, now 11:30, cutoff 10:30,
                        // so it is deleted.
                        if (order.Dto.OrderState == Alvono.Base.Base.Enums.OrderState.Finished)
                            if (order.Dto.Created.ToLocalTime() < DateTime.Now.AddHours(-1))
                                posticketRepository.Delete(order);

                        // Only unfinished orders marked NeedSync upload their lines; once the
                        // server accepts them, Update runs with its default needSync of false,
                        // clearing the mark in a separate context so the order is not sent again.
                        if (order.Dto.OrderState != Alvono.Base.Base.Enums.OrderState.Finished && order.NeedSync)
                        {
                            var saved = await _kitchenApiService.UpdateState(order.Dto.SaleGuid, order.Dto.OrderLines);
                            if (saved)
                            {
                                Update(order.Dto);
                            }
                        }
                    }
                });
                return IsStarted;
            });
        }

        public void Stop()
        {
            IsStarted = false;
        }


        /// <summary>
        /// Inserts when no stored row has this SaleGuid as its Id, otherwise replaces the stored
        /// JSON through a row this context tracks; NeedSync and the Start and End stamps keep their
        /// values.
        /// </summary>
        public void AddOrUpdate(KitchenOrderDto kitchenOrderDto)
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            var kitchenOrder = posticketRepository.GetOne(x => x.Id == kitchenOrderDto.SaleGuid);
            if (kitchenOrder == null)
            {
                Add(kitchenOrderDto);
                return;
            }

            kitchenOrder.OrderDto = JsonConvert.SerializeObject(kitchenOrderDto);
            posticketRepository.Update(kitchenOrder);
        }

        public void Add(KitchenOrderDto kitchenOrderDto)
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            var kitchenOrder = new KitchenOrderDb
            {
                Id = kitchenOrderDto.SaleGuid,
                OrderDto = JsonConvert.SerializeObject(kitchenOrderDto)
            };
            posticketRepository.Add(kitchenOrder);
        }

        /// <summary>
        /// needSync true marks the order for upload on a later poll, false clears the mark; nothing
        /// happens when the order is not stored.
        /// </summary>
        public void Update(KitchenOrderDto kitchenOrderDto, bool needSync = false)
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            var kitchenOrder = posticketRepository.GetOne(x => x.Id == kitchenOrderDto.SaleGuid);
            if (kitchenOrder != null)
            {
                kitchenOrder.NeedSync = needSync;
                kitchenOrder.OrderDto = JsonConvert.SerializeObject(kitchenOrderDto);
                posticketRepository.Update(kitchenOrder);
            }
        }

        /// <summary>
        /// Start and Finish also refresh the stored JSON and stamp Start or End with the current
        /// UTC time, doing nothing for orders not stored.
        /// </summary>
        public void Start(KitchenOrderDto kitchenOrderDto)
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            var kitchenOrder = posticketRepository.GetOne(x => x.Id == kitchenOrderDto.SaleGuid);
            if (kitchenOrder != null)
            {
                kitchenOrder.Start = DateTime.UtcNow;
                kitchenOrder.OrderDto = JsonConvert.SerializeObject(kitchenOrderDto);
                posticketRepository.Update(kitchenOrder);
            }
        }

        public void Finish(KitchenOrderDto kitchenOrderDto)
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            var kitchenOrder = posticketRepository.GetOne(x => x.Id == kitchenOrderDto.SaleGuid);
            if (kitchenOrder != null)
            {
                kitchenOrder.End = DateTime.UtcNow;
                kitchenOrder.OrderDto = JsonConvert.SerializeObject(kitchenOrderDto);
                posticketRepository.Update(kitchenOrder);
            }
        }

        public void Remove(Guid id)
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            var kitchenOrder = posticketRepository.GetOne(x => x.Id == id);
            posticketRepository.Delete(kitchenOrder);
        }



        /// <summary>
        /// Reads every stored row and returns each one's Dto, finished orders not yet pruned
        /// included.
        /// </summary>
        public List<KitchenOrderDto> GetOrders()
        {
            using var db = new KitchenScreenDbContext();
            var posticketRepository = new GenericRepository<KitchenOrderDb>(db);
            return posticketRepository.GetAll().Select(x => x.Dto).ToList();
        }


    }
}
