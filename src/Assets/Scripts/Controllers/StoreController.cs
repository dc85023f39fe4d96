/*
 * Runs in-app purchases of banana packs and checks each receipt with a validation server before
 * crediting bananas. OnEnable builds the SKU list from Constants.StorePackAmounts and starts
 * PaymentBase. StartBuyItem either buys at once or queues the item until PaymentBase reports that
 * it is ready. PaymentBase then reports success, cancel or failure. On success, ValidatePayment
 * posts the receipt; a matching reply leads to ValidationCompleted, which credits the pack and
 * raises the static PaymentCompleted event. Cancel and failure close the loading screen and raise
 * the same event with null details. The class also opens the banana options popup and forwards
 * promo codes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Dranolio.PanInAppBilling.Manager.InAppBillingAndroid.ServiceConnection;
using Assets.Dranolio.PanInAppBilling.Models;
using Assets.Dranolio.PanLog;
using Assets.Scripts;
using Assets.Scripts.Helpers;
using Assets.Dranolio.PanDialogs;
using Assets.Dranolio.Helpers;

namespace Assets.Scripts.Controllers
{
    public class StoreController : MonoBehaviour
    {
        private List<String> _itemSkusList;
        public PaymentBase PaymentBase;
        /// <summary>
        /// _isInitialized becomes true only in PaymentBaseInitialized. _autoBuyItemId holds an item
        /// whose purchase waits for that moment.
        /// </summary>
        private bool _isInitialized = false;
        private string _autoBuyItemId = string.Empty;

        public string IosValidationUrl = "http://validation.example:8083/AppleIAPVerify";
        public string AndroidValidationUrl = "http://validation.example:8083/GoogleIABVerify";

        /// <summary>
        /// The text of the store's promo-code field.
        /// </summary>
        public Text CouponCodeText;

        private readonly PanLog _log = new PanLog("StoreController", DebugLevels.Error);

        /// <summary>
        /// Static, so listeners hear results from any instance. The third argument is null for Fail
        /// and Cancel.
        /// </summary>
        public static event Action<PaymentResult, string, PaymentCompletedEventArgs> PaymentCompleted;

        public enum PaymentResult
        {
            Success,
            Fail,
            Cancel
        }

        void OnEnable()
        {
            _log.Write("Payment base is initializing...");
            _itemSkusList = new List<string>();

            // With no pack table there are no SKUs: payment is not initialized and no PaymentBase
            // events are hooked.
            if (Constants.StorePackAmounts == null)
            {
                return;
            }

            foreach (var store in Constants.StorePackAmounts)
            {
                // SKUs are the enum names of the table keys; ValidationCompleted parses them back,
                // so the names must round-trip.
                _itemSkusList.Add(store.Key.ToString());
            }

            InitializePayment();

            // The handlers attach after InitializePayment so they hook the PaymentBase instance it
            // has just assigned.
            PaymentBase.PaymentSuccessful += PaymentSuccessful;
            PaymentBase.PaymentCancelled += PaymentCancelled;
            PaymentBase.PaymentFailed += PaymentFailed;
        }

        void OnDisable()
        {
            PaymentBase.PaymentSuccessful -= PaymentSuccessful;
            PaymentBase.PaymentCancelled -= PaymentCancelled;
            PaymentBase.PaymentFailed -= PaymentFailed;
        }

        private void PaymentFailed(string itemId)
        {
            _log.Write("Payment Failed -> ItemId: " + itemId);

            // Closes the loading screen that BuyItem opened.
            QuadaLia.Instance.UiController.CloseLoadingScreen();

            if (PaymentCompleted != null)
                PaymentCompleted(PaymentResult.Fail, itemId, null);
        }

        private void PaymentCancelled(string itemId)
        {
            _log.Write("Payment Cancelled -> ItemId: " + itemId);

            QuadaLia.Instance.UiController.CloseLoadingScreen();

            if (PaymentCompleted != null)
                PaymentCompleted(PaymentResult.Cancel, itemId, null);
        }

        private void PaymentSuccessful(PaymentCompletedEventArgs paymentCompletedEventArgs)
        {
            _log.Write("Payment Successful -> ItemId: " + paymentCompletedEventArgs.ItemID);

            // Started by name, so it can be stopped by name. The loading screen stays up until
            // validation closes it.
            StartCoroutine("ValidatePayment", paymentCompletedEventArgs);
        }

        IEnumerator ValidatePayment(PaymentCompletedEventArgs paymentCompletedEventArgs)
        {
            WWWForm form = new WWWForm();

            form.AddField("Secret", "YOUR_VALIDATION_SECRET");
            form.AddField("Receipt", paymentCompletedEventArgs.Receipt);

            form.AddField("UserID", SystemInfo.deviceUniqueIdentifier);
            form.AddField("ProductID", paymentCompletedEventArgs.ItemID);
            form.AddField("GameID", "quadalia");
            // Invariant culture sends 0.99 as "0.99" even on devices whose locale writes "0,99".
            form.AddField("PaymentAmount", paymentCompletedEventArgs.Price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            form.AddField("CurrencyCode", paymentCompletedEventArgs.Currency);

            form.AddField("RefererID", QuadaLia.Instance.AnalyticsController.PanAnalytics.AnalyticsRefId ?? string.Empty);
            form.AddField("RefererSubID", QuadaLia.Instance.AnalyticsController.PanAnalytics.AnalyticsRefSubId ?? string.Empty);
            form.AddField("IPAddress", string.Empty);
            form.AddField("CountryCode", string.Empty);

            form.AddField("PriceInEUR", string.Empty);
            form.AddField("Tier", string.Empty);

            string url = IosValidationUrl;

            form.AddField("Signature", paymentCompletedEventArgs.Signature);
            url = AndroidValidationUrl;

            WWW www = new WWW(url, form);

            yield return www;

            // The reply is parsed only when the request finished without a transport error.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                try
                {
                    var json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
                    // MiniJSON returns integers as long, so this cast needs a numeric err. A null
                    // parse, a missing key or another type throws and ends in the catch below.
                    var err = (long)json["err"];

                    if (err == 0)
                    {
                        var data = (Dictionary<string, object>)json["data"];

                        // The server's ProductID must equal the purchased ItemID; comparing as
                        // objects still matches string contents.
                        if (data["ProductID"].Equals(paymentCompletedEventArgs.ItemID))
                        {
                            // Runs inside the try, so exceptions from ValidationCompleted, such as
                            // an unknown pack name, also end in the error popup.
                            ValidationCompleted(paymentCompletedEventArgs);
                        }
                        else
                        {
                            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, string.Format(Loc.Common_Error), QuadaliaGeneralInformationSubTypes.Fail);
                        }
                    }
                    else
                    {
                        QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, string.Format(Loc.Common_Error), QuadaliaGeneralInformationSubTypes.Fail);
                    }
                }
                catch (Exception)
                {
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, string.Format(Loc.Common_Error), QuadaliaGeneralInformationSubTypes.Fail);
                }
            }
            else
            {
                QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, string.Format(Loc.Common_Error), QuadaliaGeneralInformationSubTypes.Fail);
            }
        }

        void ValidationCompleted(PaymentCompletedEventArgs paymentCompletedEventArgs)
        {
            // ItemID must exactly match a StorePackItemTypes name, or Enum.Parse throws.
            var storePackItemType = (StorePackItemTypes)Enum.Parse(typeof(StorePackItemTypes), paymentCompletedEventArgs.ItemID);
            var amount = Constants.StorePackAmounts[storePackItemType];

            QuadaLia.Instance.UiController.CloseLoadingScreen();
            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Success, string.Format(Loc.EarnedBanana, amount), QuadaliaGeneralInformationSubTypes.BananaEarned);

            // Credits the pack's banana amount and marks the player as a paying user before
            // listeners are told.
            QuadaLia.Instance.CharacterController.CollectBanana(amount, true);
            QuadaLia.Instance.IsPaidUser = true;

            if (PaymentCompleted != null)
                PaymentCompleted(PaymentResult.Success, paymentCompletedEventArgs.ItemID, paymentCompletedEventArgs);
        }

        private void InitializePayment()
        {
            _log.Write("Initializing payment system...");
            // PaymentBase is reassigned on every call, including calls from StartBuyItem.
            PaymentBase = PaymentBase.Initialize();
            // When offline nothing more happens and _isInitialized stays false, so the next
            // StartBuyItem tries again.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (!_isInitialized)
                {
                    PaymentBase.PaymentSystemInitialized += PaymentBaseInitialized;
                    PaymentBase.InitializePaymentScene(_itemSkusList.ToArray());
                }
            }
        }

        private void PaymentBaseInitialized()
        {
            // Unsubscribes so that a later initialization does not run this twice.
            PaymentBase.PaymentSystemInitialized -= PaymentBaseInitialized;
            _log.Write("Payment scene is initialized!");
            _isInitialized = true;

            // Replays a purchase that StartBuyItem queued while initialization was pending.
            if (!string.IsNullOrEmpty(_autoBuyItemId))
            {
                StartBuyItem(_autoBuyItemId);
            }
        }

        public void StartBuyItem(string itemID)
        {
            _log.Write("Purchase banana");
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection, QuadaliaGeneralInformationSubTypes.InternetConnectionError);
                    return;
                }
            }

            // Trace: a tap before initialization stores the item id and starts initialization.
            // PaymentBaseInitialized then calls StartBuyItem again, which now reaches BuyItem.
            if (!_isInitialized)
            {
                _autoBuyItemId = itemID;
                InitializePayment();
                return;
            }
            BuyItem(itemID);
        }

        private void BuyItem(string itemId)
        {
            QuadaLia.Instance.UiController.ShowLoadingScreen();
            // Clearing the queued id keeps a later initialization from buying the item again.
            _autoBuyItemId = string.Empty;
            PaymentBase.PurchaseItem(itemId);
        }

        public void OpenBananaOptionsPopUp()
        {
            // The options popup opens only when the device is online.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection, QuadaliaGeneralInformationSubTypes.InternetConnectionError);
                return;
            }

            QuadaLia.Instance.UiController.OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.StoreBananaOptionsPopUp);
        }

        public void CloseBananaOptionsPopUp()
        {
            QuadaLia.Instance.UiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.StoreBananaOptionsPopUp);
        }

        /// <summary>
        /// The store's promo-code button: claims the code in CouponCodeText, and CouponCodeController
        /// credits the bananas and shows the result. With the field empty it asks for a code.
        /// </summary>
        public void EnterCouponCode()
        {
            // Null text counts as empty, and so does a field holding only whitespace.
            var code = (CouponCodeText.text ?? string.Empty).Trim();
            if (code.Length == 0)
            {
                QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.PromoCode_Title, Loc.PromoCode_Description);
                return;
            }

            // The claim callback only logs the error.
            CouponCodeController.Claim(code, (error, data) => _log.Write("Promo code claimed -> Error: " + error));
        }
    }
}
