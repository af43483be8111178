/*
 * Starts OneSignal push handling and, when a notification arrives while the app is in the
 * foreground, shows its body text in the lobby dialog.
 */
using OneSignalPush.MiniJSON;
using UnityEngine;

public class PushNotificator : MonoBehaviour {
    void Start()
    {
        //Initialize OneSignal
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null)
         .HandleNotificationReceived(HandleNotificationReceived)
        .EndInit();

        // Notifications that arrive while the app is in focus are still displayed as system
        // notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Gets called when a notifcation is displayed/recieved in foreground
    static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload paySuccess = notification.payload;

        var body = paySuccess.body;

        // Depends on LobbyCtl.Instance being set when a notification arrives.
        LobbyCtl.Instance.dialogCtl.Show(body, "ĐỒNG Ý", null);
    }
}
