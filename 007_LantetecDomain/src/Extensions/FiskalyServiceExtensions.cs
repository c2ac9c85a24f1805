/*
 * Starts the fiscalization service for this device: the device GUID becomes the tenant, the device
 * id as text becomes the client, and the url, API key and secret come from the stored JSON
 * configuration.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Extensions
{
    public static class FiskalyServiceExtenstions
    {
        public static async Task InitAsync(this IFiskalyService service, IGlobalState globalState)
        {
            var tenantId = globalState.DeviceGuid;
            var clientId = globalState.DeviceId.ToString();

            var defaultValue = new { url = "", apiKey = "", apiSecret = "" };

            // A null configuration is parsed as an empty string, which gives a null result, so all
            // three values are then passed on as null.
            var fiscalizationTemp = JsonConvert.DeserializeAnonymousType(globalState.FiscalizationConfiguration ?? "", defaultValue);
            
            await service.InitAsync(tenantId, clientId, fiscalizationTemp?.url, fiscalizationTemp?.apiKey, fiscalizationTemp?.apiSecret);
        }
    }
}
