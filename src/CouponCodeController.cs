/*
 * Redeems a promo code by posting it with the device identifier to a web service. The JSON reply
 * becomes a result callback, a popup and, on success, collected bananas. Claim checks
 * connectivity, then starts the Send coroutine on a hidden host object that is created on first
 * use and survives scene loads. Send reports transport errors, maps the service's numeric err
 * codes to error strings and localized messages, and builds a PromoCodeData for code 0. In each
 * handled case the callback runs before the popup, with an empty error string on success.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts;
using MiniJSON;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements the claiming promo codes feature.
/// Customers send their identifier along with promo code to our back end service
/// which in turns asks BS to give the right amount of banana
/// </summary>
public static class CouponCodeController
{
    public static string Url = "http://promo.example:7007/selfclaim/claimPromoCode/quadalia";

    /// <summary>
    /// Backing field for the host created on first use; CouponCodeInstance.Awake reads it to drop
    /// extra copies.
    /// </summary>
    private static CouponCodeInstance instance;

    private static CouponCodeInstance Instance
    {
        get
        {
            // AddComponent runs Awake while this field is still null, so the first copy survives
            // and is then stored here.
            if (instance == null)
            {
                var hostGameObject = new GameObject("_CouponCode");
                instance = hostGameObject.AddComponent<CouponCodeInstance>();
            }

            return instance;
        }
    }

    public delegate void RedeemResult(string error, PromoCodeData data);

    private sealed class CouponCodeInstance : MonoBehaviour
    {
        /// <summary>
        /// We need to manage to have single instance running
        /// </summary>
        public void Awake()
        {
            if (instance != null)
            {
                // Removes only the extra component, not its GameObject.
                DestroyImmediate(this);
                return;
            }

            // Kept across scene loads, so a request in progress is not cut off when the scene
            // changes.
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Sends claim request
    /// </summary>
    public static void Claim(string code, RedeemResult resultCallback)
    {
        // With no network, a popup is shown and the callback is never called.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection, QuadaliaGeneralInformationSubTypes.InternetConnectionError);
            return;
        }

        Instance.StartCoroutine(Send(code, resultCallback));
    }

    /// <summary>
    /// Sends given promo code with identifier to our service
    /// </summary>
    private static IEnumerator Send(string code, RedeemResult resultCallback)
    {
        var form = new WWWForm();

        // Add promo code and identifier
        form.AddField("promo", code);
        // The device identifier is sent as the user id, which ties each claim to this device.
        form.AddField("userID", SystemInfo.deviceUniqueIdentifier);

        // Start web request
        var www = new WWW(Url, form);

        // Let it fly
        yield return www;

        // On a transport failure, the callback gets the raw error text, and the popup shows the
        // same text.
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            resultCallback(www.error, null);
            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Fail, www.error, QuadaliaGeneralInformationSubTypes.Fail);
            yield break;
        }

        try
        {
            // Parse service response
            var json = (Dictionary<string, object>)Json.Deserialize(www.text);

            // Check error field
            var err = (long)json["err"];
            // An err code other than 0 or 100 to 103 matches no case, so neither the callback nor
            // a popup runs.
            switch (err)
            {
                case 100:
                    resultCallback("InvalidPromoCode", null);
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Fail, Loc.PromoCode_InvalidCode, QuadaliaGeneralInformationSubTypes.Fail);
                    break;
                case 101:
                    resultCallback("PromoCodeAlreadyUsed", null);
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Fail, Loc.PromoCode_AlreadyUsed, QuadaliaGeneralInformationSubTypes.Fail);
                    break;
                case 102:
                    resultCallback("PromoCodeExpired", null);
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Fail, Loc.PromoCode_UseLimitReached, QuadaliaGeneralInformationSubTypes.Fail);
                    break;
                case 103:
                    resultCallback("PromoCodeDateExpired", null);
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Fail, Loc.PromoCode_Expired, QuadaliaGeneralInformationSubTypes.Fail);
                    break;
                case 0:
                    {
                        var data = (Dictionary<string, object>)json["data"];
                        var dataContent = (Dictionary<string, object>)data["content"];

                        // Create a model class
                        var rd = new PromoCodeData
                        {
                            ID = (string)data["_id"],
                            SourceType = (string)data["sourceType"],
                            Amount = Convert.ToInt32(dataContent["credit"])
                        };

                        // Runs inside the try, so if the callback throws, the catch calls it again
                        // with InvalidResponse and shows the internal error popup.
                        resultCallback(string.Empty, rd);
                        QuadaLia.Instance.CharacterController.CollectBanana(rd.Amount, true);
                        QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Success, string.Format(Loc.EarnedBanana, rd.Amount), QuadaliaGeneralInformationSubTypes.BananaEarned);
                    }

                    break;
            }
        }
        catch (Exception)
        {
            // Parsing error
            resultCallback("InvalidResponse", null);
            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Fail, Loc.Error_InternalError, QuadaliaGeneralInformationSubTypes.Fail);
        }
    }
}
