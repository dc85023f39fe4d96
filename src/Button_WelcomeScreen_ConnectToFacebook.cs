using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using Assets.Scripts.Controllers;

/// <summary>
/// This class provide Common Variables that's going to be used in WelcomeMenu's connect to Facebook Button's events
/// </summary>
public class Button_WelcomeScreen_ConnectToFacebook : MonoBehaviour
{
    #region PUBLIC VARIABLES

    /// <summary>
    /// Extra Banana Amount that's going to be reward when the connection is successfull
    /// </summary>
    public Text TextExtraBanana;

    /// <summary>
    /// Extra Banana Amount reward amount
    /// </summary>
    public int ExtraBananaAmount = 50;
    #endregion
    #region EVENTS
    private void Awake()
    {
        // Attached in Awake, which runs once per object, so the reward handler is subscribed a
        // single time.
        QuadaLia.Instance.SocialController.PanFB.LoggedInCompleted += PanFB_LoggedInCompleted;
        InitializeFacebookVariables();
    }
    #endregion

    #region METHODS  
    private void InitializeFacebookVariables()
    {
        // With the default amount this shows "+50".
        TextExtraBanana.text = string.Format("+{0}", ExtraBananaAmount);
    }
    #endregion

    #region EVENT HANDLERS
    /// <summary>
    /// OnLogInComplete's Event Handler.
    /// </summary>
    /// <param name="isSuccessful">Returning true means login process successfully completes, Returning false means login process failed to complete.</param>
    private void PanFB_LoggedInCompleted(bool isSuccessful)
    {
        // The reward is paid once: failed logins and accounts already flagged as Facebook users
        // get nothing.
        if (!isSuccessful || QuadaLia.Instance.SocialController.IsFacebookUser) return;

        // The flag is set before the reward is granted, so a repeated login event returns early
        // above.
        QuadaLia.Instance.SocialController.IsFacebookUser = true;

        QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.Success, string.Format(Loc.PromoCode_Success , ExtraBananaAmount), QuadaliaGeneralInformationSubTypes.BananaEarned, null);
        QuadaLia.Instance.CharacterController.CollectBanana(ExtraBananaAmount, true);
        QuadaLia.Instance.SocialController.ArrangeButtonsVisibility(false);
    }
    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Signing In Facebook.
    /// </summary>
    public void ConnectToFacebook()
    {
        QuadaLia.Instance.SocialController.PanFB.LogIn();
    }
    #endregion
}
