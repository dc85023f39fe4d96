/*
 * Streams the story video as a full-screen movie from the configured URL. It first checks for a
 * network connection and shows an error popup if there is none.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts;
using UnityEngine;

public sealed class IntroController : MonoBehaviour
{
    static string url = Constants.VideoUrl;
    /// <summary>
    /// Any tap cancels playback.
    /// </summary>
    private const FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.CancelOnInput;

    /// <summary>
    /// AspectFill fills the screen and may crop the video's edges.
    /// </summary>
    private const FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFill;
    static Color32 bgColor = new Color32(44, 62, 80, 255);
    static string videoFile = Application.persistentDataPath + "/movies/story.mp4";

    public static void Play()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection, QuadaliaGeneralInformationSubTypes.InternetConnectionError);
            return;
        }

        // play video
        Handheld.PlayFullScreenMovie(url, bgColor, controlMode, scalingMode);
      
    }
}
