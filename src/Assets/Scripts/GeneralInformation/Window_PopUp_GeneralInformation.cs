using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GeneralInformation
{
    /// <summary>
    /// GeneralInformation main parent Class
    /// </summary>
    public class Window_PopUp_GeneralInformation : MonoBehaviour
    {

        #region PUBLIC VARIABLES

        /// <summary>
        /// Image of the warning icon for general information pop up.
        /// </summary>
        public Image ImageGeneralInformationIcon;

        /// <summary>
        /// Image of the background for general information pop up.
        /// </summary>
        public Image ImageGeneralInformationBackground;

        /// <summary>
        /// Text component of the description's text for general information pop up.
        /// </summary>
        public Text TextGeneralInformationDescription;
        /// <summary>
        /// Text component of the title's text for general information pop up.
        /// </summary>
        public Text TextGeneralInformationTitle;

        /// <summary>
        /// Rect Transform component of the general information pop up.
        /// </summary>
        public RectTransform RectTransformGeneralInformation;

        /// <summary>
        /// Rect Transform component of the close button for general information pop up.
        /// </summary>
        public RectTransform RectTransformClose;

        /// <summary>
        /// List for collection of sprites for general information pop up.
        /// </summary>
        public List<Sprite> SpritesGeneralInformation;
        #endregion

        #region PRIVATE VARIABLES
        /// <summary>
        /// Variable for UnityAdCooldown coRoutine main parent is getting worked or not.
        /// </summary>
        private bool _isTimerCoroutineWorking;
        /// <summary>
        /// Background rect size without image.
        /// </summary>
        private readonly Vector2 _backgroundRectSizeWithoutImage = new Vector2(250f, 340f);
        /// <summary>
        /// Background rect size with image.
        /// </summary>
        private readonly Vector2 _backgroundRectSizeWithImage = new Vector2(425f, 340f);
        /// <summary>
        /// Close button position variable without image.
        /// </summary>
        private readonly Vector3 _closeButtonPositionWithoutImage = new Vector3(-135f, 95f, -400f);
        /// <summary>
        /// Close button position variable with image.
        /// </summary>
        private readonly Vector3 _closeButtonPositionWithImage = new Vector3(-135f, 180f, -400f);
        /// <summary>
        /// Text description position variable without image.
        /// </summary>
        private readonly Vector2 _textDescriptionPositionWithoutImage = new Vector2(0f, -40f);
        /// <summary>
        /// Text description position variable with image.
        /// </summary>
        private readonly Vector2 _textDescriptionPositionWithImage = new Vector2(0f, -145f);
        /// <summary>
        /// Text title position variable without image.
        /// </summary>
        private readonly Vector2 _textTitlePositionWithoutImage = new Vector2(0f, 60f);
        /// <summary>
        /// Text title position variable with image.
        /// </summary>
        private readonly Vector2 _textTitlePositionWithImage = new Vector2(0f, 145f);

        #endregion

        #region EVENTS

        #region COROUTINES
        /// <summary>
        /// For UnityAd waiting.
        /// </summary>
        private IEnumerator UnityAdCooldown()
        {
            //Announcing the UnityAdCooldown coRoutine is working.
            _isTimerCoroutineWorking = true;

            //Creating TimeSpan variable and holding rest of UnityAd cooldown.
            TimeSpan timeLeft = QuadaLia.Instance.AdController.PanAdMediation.LastAdShowedTime.AddMinutes(Constants.AdvertisementCooldown).Subtract(DateTime.Now);

            //Displaying the remaining cooldown every second until one second is left.
            while (timeLeft.TotalSeconds > 1)
            {
                // Decrements before displaying, so 90 seconds left shows 01:29 first and 00:01
                // last, then the pop-up closes. If the cooldown has already passed, the loop is
                // skipped and it closes at once.
                timeLeft = timeLeft.Subtract(TimeSpan.FromSeconds(1));
                // Only Minutes and Seconds are formatted, so the display fits remaining times
                // under one hour.
                TextGeneralInformationDescription.text = string.Format(Loc.Ad_CooldownError, string.Format("{0:00}:{1:00}", timeLeft.Minutes, timeLeft.Seconds));
                // The countdown advances by WaitForSeconds and does not re-read the clock, so it
                // follows scaled game time.
                yield return new WaitForSeconds(1f);
            }

            //Announcing the UnityAdCooldown coRoutine is not working.
            _isTimerCoroutineWorking = false;

            //Closing the GeneralInformation PopUp Menu.
            QuadaLia.Instance.UiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.GeneralInformationPopUp, null);
        }
        #endregion
        #region UNITY EVENTS
        /// <summary>
        /// OnEnable event of GeneralInformationPopUp.
        /// </summary>
        private void OnEnable()
        {
            // The subtype must be set on UiController before the pop-up is enabled; only Time
            // starts the countdown.
            if (QuadaLia.Instance.UiController.CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.Time)
            {
                // Started by name so OnDisable can stop it by the same name.
                StartCoroutine("UnityAdCooldown");
            }
        }

        /// <summary>
        /// OnDisable event of GeneralInformationPopUp. 
        /// </summary>
        private void OnDisable()
        {
            if (_isTimerCoroutineWorking)
            {
                // Deactivating the GameObject stops coroutines, but disabling only this component
                // does not, so the coroutine is stopped here explicitly.
                StopCoroutine("UnityAdCooldown");
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Method that provide changing Text objects according to the given data.
        /// </summary>
        /// <param name="textTitle">string value of title text.</param>
        /// <param name="textDescription">string value of body text.</param>
        /// <param name="quadaliaGeneralInformationSubType">QuadaliaGeneralInformationType value that provide resolving which informationType going to be arranged.</param>
        public void ArrangeGeneralInformationVariables(string textTitle, string textDescription, QuadaliaGeneralInformationSubTypes quadaliaGeneralInformationSubType)
        {
            // None hides the icon and uses the compact layout.
            if (quadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.None)
            {
                ImageGeneralInformationIcon.gameObject.SetActive(false);
                ImageGeneralInformationBackground.rectTransform.sizeDelta = _backgroundRectSizeWithoutImage;
                RectTransformClose.localPosition = _closeButtonPositionWithoutImage;
                TextGeneralInformationDescription.rectTransform.localPosition = _textDescriptionPositionWithoutImage;
                TextGeneralInformationTitle.rectTransform.localPosition = _textTitlePositionWithoutImage;
            }
            else
            {
                // The subtype value indexes SpritesGeneralInformation, so values without a sprite
                // fall back to the icon-less layout instead of throwing. The recursion ends
                // because None takes the branch above.
                if ((int)quadaliaGeneralInformationSubType < 0 || (int)quadaliaGeneralInformationSubType >= SpritesGeneralInformation.Count)
                {
                    ArrangeGeneralInformationVariables(textTitle, textDescription, QuadaliaGeneralInformationSubTypes.None);
                    return;
                }
                // Reset on every call because FreeRun widens the icon to 240, and the reused
                // pop-up would otherwise keep that width.
                ImageGeneralInformationIcon.rectTransform.sizeDelta = new Vector2(190f,259f);

                switch (quadaliaGeneralInformationSubType)
                {
                    case QuadaliaGeneralInformationSubTypes.Fail:
                        // Fail flips the icon vertically. Subtypes not listed in this switch keep
                        // whatever scale the previous call left.
                        ImageGeneralInformationIcon.transform.localScale = new Vector3(1f, -1f, 1f);

                        break;
                    case QuadaliaGeneralInformationSubTypes.Successful:
                    case QuadaliaGeneralInformationSubTypes.BananaEarned:
                    case QuadaliaGeneralInformationSubTypes.InternetConnectionError:
                    case QuadaliaGeneralInformationSubTypes.NotEnoughBananas:
                    case QuadaliaGeneralInformationSubTypes.Time:
                        ImageGeneralInformationIcon.transform.localScale = Vector3.one;

                        break;
                    case QuadaliaGeneralInformationSubTypes.FreeRun :
                        ImageGeneralInformationIcon.transform.localScale = Vector3.one;
                        ImageGeneralInformationIcon.rectTransform.sizeDelta = new Vector2(240f,259f);
                        break;
                    
                }

                // With an icon, the background width grows from 250 to 425, and the title,
                // description and close button move further apart vertically to make room for it.
                ImageGeneralInformationIcon.gameObject.SetActive(true);
                ImageGeneralInformationIcon.sprite = SpritesGeneralInformation[(byte)quadaliaGeneralInformationSubType];
                ImageGeneralInformationBackground.rectTransform.sizeDelta = _backgroundRectSizeWithImage;
                RectTransformClose.localPosition = _closeButtonPositionWithImage;
                TextGeneralInformationDescription.rectTransform.localPosition = _textDescriptionPositionWithImage;
                TextGeneralInformationTitle.rectTransform.localPosition = _textTitlePositionWithImage;
            }

            // Null or empty strings fall back to localized defaults, so the pop-up never shows a
            // blank title or body.
            TextGeneralInformationTitle.text = string.IsNullOrEmpty(textTitle) ? Loc.Information : textTitle;
            TextGeneralInformationDescription.text = string.IsNullOrEmpty(textDescription) ? Loc.EmptyDescription : textDescription;
        }
    }
}
