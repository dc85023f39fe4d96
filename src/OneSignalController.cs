/*
 * Starts OneSignal push notifications and handles incoming payloads. HandleNotification looks for
 * a "Banana" entry in the extra data, credits that many bananas to the character, and shows a
 * popup when the welcome panel is open.
 */
using System.Collections.Generic;
using UnityEngine;
using OneSignalPush.MiniJSON;
using System;

public class OneSignalController : MonoBehaviour {


    public static void InitOneSignal()
    {
        OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification, false);
    }

    public static void RegisterForPushNotifications()
    {
        OneSignal.RegisterForPushNotifications();
    }

    /// <summary>
    /// Iterates additionalData directly, so a null dictionary throws. Entries with other keys are
    /// ignored.
    /// </summary>
    public static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        foreach (KeyValuePair<string, object> kvp in additionalData)
        {            
            if(kvp.Key.Equals("Banana"))
            {
                int bananaCount;                
                // Example: a value of "50" credits 50 bananas, while "abc" fails TryParse and is
                // skipped without error.
                if(int.TryParse(kvp.Value.ToString(), out bananaCount))
                {
                    Debug.Log("Banana Extra Amount > " + bananaCount);
                    Assets.Scripts.QuadaLia.Instance.CharacterController.CollectBanana(bananaCount, false);
                    // Bananas are credited on any panel; the popup appears only on the welcome
                    // panel.
                    if(Assets.Scripts.QuadaLia.Instance.UiController.CurrentPanel == Assets.Scripts.Controllers.Panels.Welcome)
                    {
                        Assets.Scripts.QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(
                            Loc.Success,
                            string.Format(Loc.Earned_Banana, bananaCount),
                            Assets.Scripts.Controllers.QuadaliaGeneralInformationSubTypes.BananaEarned);
                    }
                    
                }
            }            
        }
    }
}
