/*
 * Plays a full-screen video ad after some victories and mutes game audio while it runs.
 * ShowVideoAd decides whether to play, and it raises VideoAdEnd when it skips. Update shows a
 * banner near the end of playback, and HideVideoAd reverses the setup.
 */
using System;
using System.IO;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;
using QuadaLia = Assets.Scripts.QuadaLia;
using Rect = UnityEngine.Rect;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class VideoAdController : MonoBehaviour
{
    public RectTransform RawImage;
    public Action VideoAdStarted;
    public Action VideoAdEnd;
    public RectTransform SlotExtraAd;
    public bool IsAdVideoDownloaded;

    private bool _videoAdIsShown;
    private bool _isBannerShown = false;
    private bool _tryShowAdVideoAgain = false;

    private MediaPlayerCtrl _mediaPlayerCtrl
    {
        get { return MediaPlayerCtrl.Instance; }
    }

    /// <summary>
    /// Runs each frame while the component is active. The banner appears once per showing at 98
    /// percent of the duration, because only ShowVideoAd resets _isBannerShown.
    /// </summary>
    void Update()
    {
        var seekPos = MediaPlayerCtrl.Instance.GetSeekPosition();
        var dur = MediaPlayerCtrl.Instance.GetDuration();
        
        var timePer = (float)seekPos / dur;

        if (!_isBannerShown && timePer >= 0.98f)
            ShowAdBanner();
    } 

    public void ShowVideoAd()
    {
        var path = "https://videos.example/videos/slotExtra.mp4";
        path = path.Trim();


        // The path's last segment, including its slash, is looked up under a Data folder in
        // persistent storage.
        IsAdVideoDownloaded = System.IO.File.Exists(Application.persistentDataPath + "/Data" + path.Substring(path.LastIndexOf("/")));

        if (_tryShowAdVideoAgain)
        {
            // A retry skips the victory-count check but still needs the file on disk. Because &&
            // binds tighter than ||, the episode rule only blocks River levels below 6.
            if (QuadaLia.Instance.CurrentEpisode == EpisodeTypes.River && QuadaLia.Instance.LevelController.CurrentLevel < 6 || _videoAdIsShown || !IsAdVideoDownloaded)
            {
                if (VideoAdEnd != null)
                    VideoAdEnd();

                return;
            }
        }
        else if (QuadaLia.Instance.UiController.VictoryManager.VictoryCounter % Constants.InterstitialStartLimit != 0 || QuadaLia.Instance.CurrentEpisode == EpisodeTypes.River && QuadaLia.Instance.LevelController.CurrentLevel < 6 || _videoAdIsShown)
        {
            // On a skipped normal call, a missing file makes the next call a retry.
            if (!IsAdVideoDownloaded)
                _tryShowAdVideoAgain = true;

            if (VideoAdEnd != null)
                VideoAdEnd();

            return;
        }

        if (VideoAdStarted != null)
            VideoAdStarted();


        // No method here clears _videoAdIsShown, so after one showing every later call is skipped.
        _tryShowAdVideoAgain = false;
        _isBannerShown = false;
        AudioSourcesMute(true);
        _videoAdIsShown = true;
        gameObject.SetActive(true);
        SetFullScreen();
    }

    void ShowAdBanner()
    {
        _isBannerShown = true;
        MediaPlayerCtrl.Instance.Pause();
        SlotExtraAd.gameObject.SetActive(true);
    }

    public void HideVideoAd()
    {
        if (VideoAdEnd != null)
            VideoAdEnd();

        MediaPlayerCtrl.Instance.Stop();
        SlotExtraAd.gameObject.SetActive(false);
        gameObject.SetActive(false);
        AudioSourcesMute(false);
    }

    public void SetFullScreen()
    {
        _mediaPlayerCtrl.m_bFullScreen = true;
        RawImage.localPosition = Vector3.zero;
        Resize();
        _mediaPlayerCtrl.FullScreenVideoBorder.gameObject.SetActive(true);
    }

    void Resize()
    {
        // At aspect 2.0 the ratio to 16:9 is about 1.125, which gives roughly 1138 by 640. At 16:9
        // (about 1.778) the image fills the screen. At 4:3 it keeps the width and divides the
        // height by 1.2.
        var aspect = (float)Screen.width / (float)Screen.height;
        if (aspect > 1.8f)
        {
            var ratio = aspect / 1.7777f;
            RawImage.sizeDelta = new Vector2(1280 / ratio, 720 / ratio);
        }
        else if (aspect > 1.76f && aspect < 1.78f)
        {
            RawImage.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
        else
        {
            RawImage.sizeDelta = new Vector2(Screen.width, Screen.height / 1.2f);
        }
    }

    /// <summary>
    /// True mutes the five UI audio sources, and false unmutes them.
    /// </summary>
    public void AudioSourcesMute(bool isActive)
    {
        QuadaLia.Instance.UiController.UiAudioController.EffectAudioSource.mute = isActive;
        QuadaLia.Instance.UiController.UiAudioController.AtmosphereAudioSource.mute = isActive;
        QuadaLia.Instance.UiController.UiAudioController.BackgroundAudioSource.mute = isActive;
        QuadaLia.Instance.UiController.UiAudioController.BackgroundEpisodeAudioSource.mute = isActive;
        QuadaLia.Instance.UiController.UiAudioController.FlutAudioSource.mute = isActive;
    }

    public void AdDownloadButtonClick()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.partnergame");
    }
}
