/*
 * Hosts the EmbedIO web server on port 8088, answering on the machine's local IP address and on
 * the loopback address.
 */
using Alvono.Forms.Services;
using EmbedIO;
using Lantetec.Domain.WebServers;

namespace KitchenScreen.Controllers
{
    public class KitchenScreenServer : EmbedIOWebServer
    {
        public KitchenScreenServer()
        {
        }

        public override string[] UrlPrefixes 
        {
            get
            {
                // The prefixes are rebuilt on each read, so the local address is looked up again
                // every time.
                var networkService = new NetworkService(LogService);
                var local = networkService.GetLocalIP();
                var pref = $"http://{local}:8088";
                return new string[] { pref, $"http://127.0.0.1:8088" };
            }
        }
    }
}
