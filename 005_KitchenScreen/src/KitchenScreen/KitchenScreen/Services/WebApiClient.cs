/*
 * Talks to the kitchen server over HTTP for device activation, export paging, login, deactivation
 * and reading and updating kitchen order lines. The constructor fixes the server URL, identifying
 * headers and a ten-second timeout once, and every call reuses that single HttpManager until
 * Dispose. Each call catches all exceptions, logs them and returns a fallback instead of throwing,
 * so callers must check for the empty string, null, false or error message noted below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Alvono.Base.ApiComunication;
using Alvono.Forms.Services;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models;
using QuabeZo.Shared.Models.Orders;
using User = Lantetec.Domain.Data.User;

namespace KitchenScreen.Services
{
    public class WebApiClient : IDisposable
    {
        private readonly HttpManager _httpClient;
        private readonly IConfigurationService _configurationService;
        private readonly ILogService _logService;
        private readonly IAppInfo _appInfo;

        public WebApiClient(IConfigurationService configurationService, ILogService logService, IAppInfo appInfo)
        {
            _configurationService = configurationService;
            _logService = logService;
            _appInfo = appInfo;
            var networkService = new NetworkService(_logService);
            _httpClient = new HttpManager(configurationService.Config.ServerUrl);
            // Header values are copied from configuration here as strings, so a later change to
            // the token, logged-in user, sync key or current screen reaches requests only through
            // a new client.
            var ip = networkService.GetLocalIP();
            
            // ApiToken and IpAddress are left out when there is no value; every other header is
            // added, with an empty string standing in for a missing hardware id, sync date or
            // user.
            if (!string.IsNullOrEmpty(configurationService.Config.ApiToken))
            {
                _httpClient.DefaultRequestHeaders.Add("ApiToken", configurationService.Config.ApiToken);
            }

            if (ip != null)
                _httpClient.DefaultRequestHeaders.Add("IpAddress", ip);
            _httpClient.DefaultRequestHeaders.Add("DeviceId", _configurationService.Config?.DeviceId.ToString());
            // Version is the app version and build joined with a hyphen.
            _httpClient.DefaultRequestHeaders.Add("Version", $"{_appInfo.GetVersion()}-{_appInfo.GetBuild()}");
            _httpClient.DefaultRequestHeaders.Add("HardwareId", _appInfo.GetDeviceId()??"");
            _httpClient.DefaultRequestHeaders.Add("LastSyncId", _configurationService.Config.LastImportKey.ToString());
            // The last sync date is sent in UTC round-trip format ("o"), an ISO 8601 value ending
            // in Z.
            _httpClient.DefaultRequestHeaders.Add("LastSyncDate", _configurationService.Config.LastSyncDate.HasValue ? _configurationService.Config.LastSyncDate.Value.ToUniversalTime().ToString("o") : string.Empty);
            
            if(_configurationService.Config.LoggedUser != null)
                _httpClient.DefaultRequestHeaders.Add("UserId", _configurationService.Config.LoggedUser.Id.ToString());
            else
                _httpClient.DefaultRequestHeaders.Add("UserId", string.Empty);

            _httpClient.DefaultRequestHeaders.Add("CurrentScreen", _configurationService.Config.CurrentScreen);
            _httpClient.Timeout = TimeSpan.FromSeconds(10);
        }

        public async Task<string> GetVersion()
        {
            try
            {
                return await _httpClient.GetAsync("/api/mobile/getversion");
            }
            catch (Exception exception)
            {
                _logService.Exception<WebApiClient>(exception);
                // An empty string signals that the version could not be fetched.
                return "";
            }
        }

        public async Task<DeviceActivationResponseDto> ActivateDevice(RegisterDeviceRequest request)
        {
            try
            {
                // The code and the query string are appended to the path as given, with no
                // separator or escaping added here.
                return await _httpClient.GetAsync<DeviceActivationResponseDto>("/api/deviceactivations/activate/" + request.Code + request.Query, true);
            }
            catch (Exception exception)
            {
                _logService.Exception<WebApiClient>(exception);
                // Failure still returns a response object, with the exception message in
                // ErrorMessage.
                return new DeviceActivationResponseDto { ErrorMessage = exception.Message };
            }
        }

        public async Task<FenritixExportPaged> GetFenritixExport(long lastKey) {
            try
            {
                // Asks for pages of 250 export updates starting from lastKey; for lastKey 1200 the
                // path ends in idFrom=1200&pageSize=250.
                return await _httpClient.GetAsync<FenritixExportPaged>(string.Format("/api/FenritixExports/GetUpdatesPaged?idFrom={0}&pageSize={1}", lastKey, 250), true);
            }
            catch (Exception exception)
            {
                _logService.Exception<WebApiClient>(exception);
                return null;
            }
        }

        
        
        public async Task<bool> PrepareAsync(IEnumerable<KitchenOrderLineDto> kitchenOrderLineDto)
        {
            try
            {
                // An empty line list succeeds at once without a request. Each line is sent with
                // its id and a UtcNow stamp taken while the list is built.
                if (!kitchenOrderLineDto.Any())
                    return true;
                await _httpClient.PutAsync("/api/kitchenscreens/orders/start", new UpdateKitchenOrderDto
                {
                    Lines = kitchenOrderLineDto.Select(x => new UpdateLineDto
                    {
                        LineId = x.Id,
                        DateTimeUtc = DateTime.UtcNow,
                    }).ToList()
                }, true);
                return true;
            }
            catch (Exception e)
            {
                _logService.Exception<WebApiClient>(e);
                return false;
            }
        }

        public async Task<bool> RemoveAsync(IEnumerable<KitchenOrderLineDto> kitchenOrderLineDto)
        {
            try
            {
                if (!kitchenOrderLineDto.Any())
                    return true;
                // Removal sends only the line ids, with no timestamp.
                await _httpClient.PutAsync("/api/kitchenscreens/orders/remove", new RemoveKitchenLinesDto()
                {
                    LineIds = kitchenOrderLineDto.Select(x => x.Id)
                }, true);
                return true;
            }
            catch (Exception e)
            {
                _logService.Exception<WebApiClient>(e);
                return false;
            }
        }

        public async Task<bool> FinishAsync(IEnumerable<KitchenOrderLineDto> kitchenOrderLineDto)
        {
            try
            {
                if (!kitchenOrderLineDto.Any())
                    return true;
                // Finishing uses the same payload shape as starting, sent to the finish endpoint.
                await _httpClient.PutAsync("/api/kitchenscreens/orders/finish", new UpdateKitchenOrderDto
                {
                    Lines = kitchenOrderLineDto.Select(x => new UpdateLineDto
                    {
                        LineId = x.Id,
                        DateTimeUtc = DateTime.UtcNow
                    }).ToList()
                }, true);
                return true;
            }
            catch (Exception e)
            {
                _logService.Exception<WebApiClient>(e);
                return false;
            }
        }

        public async Task<List<KitchenOrderDto>> GetOrders()
        {
            try
            {
                var json = await _httpClient.GetAsync("/api/kitchenscreens/orders");
                // If the body deserializes to null, ToList throws and the catch turns it into a
                // null result, the same as a network failure.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<KitchenOrderDto>>(json).ToList();
            }
            catch (Exception e)
            {
                _logService.Exception<WebApiClient>(e);
                return null;
            }
        }

        public async Task<User> Login(string pin)
        {

            try
            {
                var result = await _httpClient.PostAsync<KitchenScreenLoginDto, KitchenScreenLoginResult>("/api/kitchenscreens/login", new KitchenScreenLoginDto
                {
                    UserPin = pin
                }, true, true);
                // The server's user number arrives as text and is parsed to a long; a non-numeric
                // value throws and the login returns null. The entered pin is kept on the returned
                // user.
                return new User
                {
                    Number = long.Parse(result.UserNumber),
                    Name = result.UserName,
                    PinCode = pin
                };

            }
            catch (Exception e)
            {
                _logService.Exception<WebApiClient>(e);
                return null;
            }
        }

        public async Task<bool> Deactivate()
        {
            try
            {
                // false means the call threw and was logged.
                await _httpClient.PutAsync("/api/kitchenscreens/deactivate", true);
                return true;
            }
            catch (Exception e)
            {
                _logService.Exception<WebApiClient>(e);
                return false;
            }
        }

        public void Dispose()
        {
            // Releases the single HttpManager built in the constructor.
            _httpClient.Dispose();
        }
    }
}
