/*
 * Receives kitchen orders and removal requests over HTTP and passes them to the shared main view
 * model on the UI thread. Post reads the request body as a JSON order, and Remove takes an order
 * id from the query string. Both queue the change on the main thread and return before it runs.
 */
using EmbedIO;
using EmbedIO.WebApi;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using EmbedIO.Routing;
using Lantetec.Domain.Interfaces;
using QuabeZo.Shared.Models.Orders;
using KitchenScreen.ViewModel;

namespace KitchenScreen.Controllers
{
    public class KitchenScreenWebApiController : WebApiController
    {
        private readonly ILogService _logService;

        public KitchenScreenWebApiController(ILogService logService)
        {
            _logService = logService;
        }

        [Route(HttpVerbs.Post, "/service/post")]
        public async Task<bool> Post()
        {
            string json;
            try
            {
                // With no view model yet, the order is refused and the sender gets false.
                if (MainViewModel.Default == null)
                    return false;

                var rawData = await HttpContext.GetRequestBodyAsStringAsync();
                json = rawData;

                // An empty body gives a null order and still returns true without adding anything,
                // while a non-empty body that deserializes to null returns false.
                var dto = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<KitchenOrderDto>(json);
                if (!string.IsNullOrEmpty(json) && dto == null)
                    return false;

                // The view model is changed only on the main thread, so true means the order was
                // queued, not that it was added.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (dto != null)
                    {
                        MainViewModel.Default.AddItem(dto);
                        _logService.Information<KitchenScreenWebApiController>($"New order received, Guid:{dto.SaleGuid}", nameof(Post));
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                _logService.Exception<KitchenScreenWebApiController>(ex, false, nameof(Post), ex.Message);
                return false;
            }
        }

        [Route(HttpVerbs.Get, "/service/remove")]
        public void Remove([QueryField] int orderId)
        {
            try
            {
                // The action runs later on the main thread, so exceptions thrown inside it do not
                // reach this catch.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainViewModel.Default?.Remove(orderId);
                });
            }
            catch (Exception ex)
            {
                _logService.Exception<KitchenScreenWebApiController>(ex,false, "Get", ex.Message);
            }
        }
    }
}
