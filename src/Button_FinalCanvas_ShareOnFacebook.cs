using System;
using Assets.Scripts;
using Assets.Scripts.Helpers;
using UnityEngine;

/// <summary>
/// This class provide share variables and methods on Facebook (this class's events are : ShareOnWall())
/// </summary>
public class Button_FinalCanvas_ShareOnFacebook : MonoBehaviour
{
    #region PUBLIC VARIABLES

    /// <summary>
    /// Game name that is going to be used on share
    /// </summary>
    public string GameName = "QuadaLia";

    /// <summary>
    /// Root URL of pictures that is going to be used to share on Facebook
    /// </summary>
    public string FacebookSharePictureRootUrl = Constants.FacebookSharePictureRootUrl;

    /// <summary>
    /// Facebook Share URL that is going to be used to share
    /// </summary>
    public string FacebookShareContentUrl = string.Format("https://play.google.com/store/apps/details?id={0}", "com.dranolio.quadalia");
    #endregion

    /// <summary>
    /// Method that provide sharing on wall for the current level
    /// </summary>
    public void ShareOnWall()
    {
        Debug.Log("Sharing On Wall");

        // Subscribed before the share call so the completion is caught even if it fires during
        // ShareOnWall; the handler removes itself once it runs.
        QuadaLia.Instance.SocialController.FacebookShareCompleted += SocialController_FacebookShareCompleted;

        // Arguments fill Loc.Facebook_ShareOnWall in this order: episode name, level, game name,
        // score.
        string shareStatus = string.Format(Loc.Facebook_ShareOnWall,Loc.Get("Episode_" + ((int)QuadaLia.Instance.CurrentEpisode)), QuadaLia.Instance.LevelController.CurrentLevel,GameName, QuadaLia.Instance.LevelController.CurrentScore);

        // The root is joined with no separator, so it must end with its own slash; episode 2,
        // level 5 gives root + "Episode2_Level5.PNG".
        string shareImageUrl = string.Format("{0}Episode{1}_Level{2}.PNG", FacebookSharePictureRootUrl, (int)QuadaLia.Instance.LevelController.Episode, QuadaLia.Instance.LevelController.CurrentLevel);

	    Debug.LogError("FacebookShareContentUrl : " + FacebookShareContentUrl);
        Debug.LogError("Picture URL : " + shareImageUrl);
        QuadaLia.Instance.SocialController.ShareOnWall(FacebookShareContentUrl, shareStatus, GameName, shareImageUrl);
    }

    /// <summary>
    /// Method that provide sharing on wall for Free Run Menu
    /// </summary>
    public void ShareFreeRunOnWall()
    {
        QuadaLia.Instance.SocialController.FacebookShareCompleted += SocialController_FacebookShareCompleted;

        string shareStatus = string.Format(Loc.Facebook_ShareOnWall_Survival,QuadaLia.Instance.InfiniteRunnerController.InfiniteRunScore, GameName);

        string shareImageUrl = string.Format("{0}FreeRun.PNG", FacebookSharePictureRootUrl);

        QuadaLia.Instance.SocialController.ShareOnWall(FacebookShareContentUrl, shareStatus, GameName, shareImageUrl);
    }

    /// <summary>
    /// OnFacebookShare's event handler
    /// </summary>
    /// <param name="isSuccessful">Returning true means Facebook Share is successful, false means Share is failed.</param>
    private void SocialController_FacebookShareCompleted(bool isSuccessful, string requestID, FacebookShareTypes shareType)
    {             
        Debug.LogWarning("Facebook Share Completed With > " + isSuccessful + " Type > " + shareType);
        // Unsubscribes so later shares started elsewhere do not toggle this button.
        QuadaLia.Instance.SocialController.FacebookShareCompleted -= SocialController_FacebookShareCompleted;
        // The button hides only after a successful share and stays visible after a failure so the
        // player can retry.
        gameObject.SetActive(!isSuccessful);
    }
}
