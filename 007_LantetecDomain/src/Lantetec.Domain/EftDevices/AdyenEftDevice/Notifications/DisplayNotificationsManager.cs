/*
 * Gives the device one way to put text on the cashier display: DisplayCashierMsg raises the EFT
 * message callback with DisplayCasherMessage, the label "Adyen" and the text. The constructor
 * stores that callback together with the logger, the in-progress check and the notification
 * decrypter supplied by OpenDevice.
 */
using System;
using Lantetec.Domain.Utils;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice.Notifications
{
    class DisplayNotificationsManager
    {
        private Action<EftDeviceBase.EftMessagesEnum, string, string> _eftDeviceMessaging;
        private Action<string> _logAction;
        private Func<string, string> _decryptNotificationMessageAction;
        private Func<bool> _isTransactionInProgressAction;

        public void DisplayCashierMsg(string msg)
        {
            _eftDeviceMessaging.Invoke(EftDeviceBase.EftMessagesEnum.DisplayCasherMessage, "Adyen", msg);
        }

        public DisplayNotificationsManager(Action<EftDeviceBase.EftMessagesEnum, string, string> eftDeviceMessaging, Action<string> logAction, Func<bool> isTransactionInProgressAction, Func<string, string> decryptNotificationMessageAction)
        {
            _eftDeviceMessaging = eftDeviceMessaging;
            _logAction = logAction;
            _isTransactionInProgressAction = isTransactionInProgressAction;
            _decryptNotificationMessageAction = decryptNotificationMessageAction;
        }
    }
}
