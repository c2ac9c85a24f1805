/*
 * Receives terminal notifications POSTed to an EmbedIO web API route and logs each raw body. Only
 * while a transaction is in progress is the body decrypted by the injected function and handed to
 * the display notifications manager. The decryption, the transaction check and logging are all
 * injected delegates, so the controller keeps no state of its own. Unless a step throws, the reply
 * is an empty 200 whether or not the notification was passed on. NotificationMessage is a plain
 * pair of code and message text.
 */
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice.Notifications
{
    #region Notifications Controller

    internal class AdyenNotificationController : WebApiController
    {
        #region Governing Fields

        private readonly DisplayNotificationsManager _manager;
        private readonly Func<string, string> _decryptNotificationMessageAction;

        private readonly Func<bool> _isTransactionInProgressAction;

        private readonly Action<string> _logAction;

        #endregion Governing Fields

        #region Initialization

        public AdyenNotificationController(
            DisplayNotificationsManager manager,
            Func<string, string> decryptNotificationMessageAction,
            Func<bool> isTransactionInProgressAction,
            Action<string> logAction)
        {
            _manager = manager;
            _decryptNotificationMessageAction = decryptNotificationMessageAction;
            _isTransactionInProgressAction = isTransactionInProgressAction;
            _logAction = logAction;
        }

        #endregion Initialization

        #region Public Members
        
        /// <summary>Processes the posted encrypted notification from payment terminal.</summary>
        [Route(HttpVerbs.Post, "/pinpadnotification")]
        public async Task ProcessNotificationAsync()
        {
            var notification = await HttpContext.GetRequestBodyAsStringAsync();
            // The body is logged as received, before decryption and before the transaction check.
            _logAction($"Adyen notification received {notification}");
            // Notifications that arrive outside a transaction are logged but dropped, and
            // decryption is not attempted for them.
            if (_isTransactionInProgressAction())
            {
                _manager.ProcessRawNotification(_decryptNotificationMessageAction(notification));
            }
            // All headers are removed first, so only the ones added below go out with the status.
            // Server and Date are sent with empty values.
            Response.Headers.Clear();
            Response.SendChunked = false;
            Response.StatusCode = 200;
            Response.Headers.Add("Server", string.Empty);
            Response.Headers.Add("Date", string.Empty);

            // Closing ends the response here, so nothing else is written after the status and
            // headers.
            Response.Close();
        }

        #endregion Public Members
    }

    public class NotificationMessage
    {
        public NotificationMessage(string code, string msg)
        {
            Code = code;
            Msg = msg;
        }

        public string Code { get; set; }

        public string Msg { get; set; }
    }

    #endregion Notifications Controller
}
