// Stand-in for the OneSignal push service (service not available here): registers the received-handler; Deliver plays an incoming notification.
namespace OneSignalPush.MiniJSON
{
    // Only makes the namespace exist: PushNotificator imports it and uses nothing from it.
    internal static class NamespaceMarker { }
}

public static class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    /// <summary>How a notification arriving in the foreground is shown; there is no system display here.</summary>
    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    static NotificationReceived received;

    public static UnityBuilder StartInit(string appId, string googleProjectNumber) => new UnityBuilder();

    /// <summary>Stub-only: hands a notification with this body to the registered received-handler.</summary>
    public static void Deliver(string body)
    {
        received?.Invoke(new OSNotification { payload = new OSNotificationPayload { body = body } });
    }

    public class UnityBuilder
    {
        NotificationReceived handler;

        public UnityBuilder HandleNotificationReceived(NotificationReceived h)
        {
            handler = h;
            return this;
        }

        public void EndInit() => received = handler;
    }
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;
}
