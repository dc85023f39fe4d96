/*
 * Wraps the OneSignal plugin. It keeps the push user id and token in ObscuredPrefs, registers for
 * push notifications, schedules delayed notifications addressed to this device's own player id,
 * and grants bananas that arrive in notification data.
 */
namespace Assets.Scripts.Controllers
{
  using System;
  using System.Collections.Generic;

  using CodeStage.AntiCheat.ObscuredTypes;

  using UnityEngine;

  public class OneSignalController : MonoBehaviour
  {
    public static string PushUserId
    {
      get
      {
        return ObscuredPrefs.GetString("PushUserId", string.Empty);
      }

      set
      {
        ObscuredPrefs.SetString("PushUserId", value);
      }
    }

    public static string PushToken
    {
      get
      {
        return ObscuredPrefs.GetString("PushToken", string.Empty);
      }

      set
      {
        ObscuredPrefs.SetString("PushToken", value);
      }
    }

    public static void InitOneSignal()
    {
      // HandleNotification is given as the callback for received notifications.
      OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification, false);
    }

    public static void RegisterForPushNotifications()
    {
      OneSignal.RegisterForPushNotifications();
      // IdsAvailable stores the returned ids, which SchedulePushNotification needs.
      OneSignal.GetIdsAvailable(IdsAvailable);
    }
    
    public static void SchedulePushNotification(string message, TimeSpan delay)
    {
      // Nothing is sent until a user id has been stored.
      if (string.IsNullOrEmpty(PushUserId))
      {
        return;
      }
      // The message is sent only under "en". send_after is the current UTC time plus the delay,
      // formatted with the "U" universal full date and time pattern. Success and failure results
      // are ignored.
      var param = new Dictionary<string, object>
        {
          { "contents", new Dictionary<string, string> { { "en", message } } },

          { "include_player_ids", new List<string> { PushUserId } },
          
          { "send_after", DateTime.Now.ToUniversalTime().AddSeconds(delay.TotalSeconds).ToString("U") }
        };
      
      OneSignal.PostNotification(
          param,
          (responseSuccess) => { }, 
          (responseFailure) => { });
    }
    
    private static void IdsAvailable(string userId, string pushToken)
    {
      PushUserId = userId;
      PushToken = pushToken;
    }

    public static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
      // Only the "Banana" key is used, and values that do not parse as an integer are ignored.
      foreach (var kv in additionalData)
      {
        if (kv.Key.Equals("Banana"))
        {
          int amount;
          if (int.TryParse(kv.Value.ToString(), out amount))
          {
            QuadaLia.Instance.CharacterController.CollectBanana(amount, false);

            // The banana popup appears only when the Welcome panel is current, and it is deferred
            // until after a fixed update.
            if (QuadaLia.Instance.UiController.CurrentPanel == Panels.Welcome)
            {
              QuadaLia.Instance.DoAfterFixedUpdate(() =>
                {
                  QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(
                      Loc.Success, string.Format(Loc.Earned_Banana, amount), QuadaliaGeneralInformationSubTypes.BananaEarned);
                });
            }
          }
        }
      }
    }
  }
}
