// Stand-in for the OneSignal push SDK: init, registration, player ids, recorded scheduled pushes and delivery.
using System.Collections.Generic;
using UnityEngine.Hosting;

public class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    public delegate void IdsAvailable(string playerID, string pushToken);

    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);

    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    /// <summary>The device's OneSignal player id.</summary>
    public static string PlayerId;

    /// <summary>The device's push token, handed out once registered for push notifications.</summary>
    public static string PushToken;

    /// <summary>The app id given to Init (null before Init).</summary>
    public static string AppId { get; private set; }

    public static bool IsRegisteredForPush { get; private set; }

    /// <summary>Notifications posted with PostNotification, as the dictionaries the caller passed, in order.</summary>
    public static readonly List<Dictionary<string, object>> PostedNotifications = new List<Dictionary<string, object>>();

    private static NotificationReceived notificationDelegate;

    static OneSignal()
    {
        ResetState();
        Engine.Resetting += ResetState;
    }

    private static void ResetState()
    {
        PlayerId = "8f3c2a10-5b7e-4d21-9c4a-000000000001";
        PushToken = "local-push-token-000000000001";
        AppId = null;
        IsRegisteredForPush = false;
        PostedNotifications.Clear();
        notificationDelegate = null;
    }

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate, bool autoRegister)
    {
        AppId = appId;
        notificationDelegate = inNotificationDelegate;
        if (autoRegister)
        {
            RegisterForPushNotifications();
        }
    }

    public static void RegisterForPushNotifications()
    {
        IsRegisteredForPush = true;
    }

    /// <summary>Calls back with the player id, and the push token once registered (null before).</summary>
    public static void GetIdsAvailable(IdsAvailable inIdsAvailableDelegate)
    {
        if (inIdsAvailableDelegate != null)
        {
            inIdsAvailableDelegate(PlayerId, IsRegisteredForPush ? PushToken : null);
        }
    }

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess inOnPostNotificationSuccess, OnPostNotificationFailure inOnPostNotificationFailure)
    {
        if (AppId == null)
        {
            if (inOnPostNotificationFailure != null)
            {
                inOnPostNotificationFailure(new Dictionary<string, object> { { "errors", new List<object> { "OneSignal is not initialized." } } });
            }

            return;
        }

        PostedNotifications.Add(data);

        object players;
        data.TryGetValue("include_player_ids", out players);
        var recipients = players as System.Collections.ICollection;

        if (inOnPostNotificationSuccess != null)
        {
            inOnPostNotificationSuccess(new Dictionary<string, object>
            {
                { "id", "notification-" + PostedNotifications.Count },
                { "recipients", recipients == null ? 0 : recipients.Count }
            });
        }
    }

    /// <summary>Delivers a push to the handler given to Init, as the device does when one arrives.</summary>
    public static void Deliver(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        if (notificationDelegate != null)
        {
            notificationDelegate(message, additionalData ?? new Dictionary<string, object>(), isActive);
        }
    }
}
